/*
 * Doubles for the WPF-facing interfaces that the harness registers. Work is run inline on the
 * calling thread, and dialogs record what they show and answer with values the test set
 * beforehand. ScriptedUserInteraction may be called from view-model threads, so its lists are
 * changed and read under one lock. The file dialogs answer from a shared queue and return Nothing
 * once it is empty.
 */
using Common;
using Domain.Application.Services.SoftwareSettings;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.Common;

namespace Tests.Harness;

// Test doubles for the WPF boundary only (windows, dialogs, dispatcher, screenshots), plus the
// language service, whose real class restarts the process.

public sealed class InlineDispatcher : IDispatcherAccess
{
    /// <summary>
    /// Runs the action on the caller's thread at once, so work meant for the UI thread completes
    /// before Invoke returns.
    /// </summary>
    public void Invoke(Action action) => action();

    public void RefreshUI() { }
}

/// <summary>
/// Records what the program shows; answers confirmations with <see cref="ConfirmAnswer"/>.
/// </summary>
public sealed class ScriptedUserInteraction : IUserInteraction
{
    /// <summary>
    /// Guards the three lists, which may be written from whichever thread a view model uses.
    /// </summary>
    private readonly object sync = new();

    public bool ConfirmAnswer { get; set; } = true;

    public List<string> Messages { get; } = new();

    public List<DialogViewModel> Popups { get; } = new();

    public List<string> Confirmations { get; } = new();

    public bool IsWaitingDialogOpen { get; private set; }

    public void CloseWaitingDialogIfOpened() => IsWaitingDialogOpen = false;

    public void ShowWaitingDialog() => IsWaitingDialogOpen = true;

    public void ShowMessageDialog(string title, string message) => Add(Messages, $"{title}: {message}");

    public void ShowErrorMessageDialog(Exception exception) => Add(Messages, $"error: {exception.Message}");

    public void ShowErrorMessageDialog(string title, string message, Action? okAction = null)
    {
        Add(Messages, $"{title}: {message}");
        // okAction runs at once, so code that continues in it goes on within this call.
        okAction?.Invoke();
    }

    public void ShowPopup(DialogViewModel dialogViewModel) => Add(Popups, dialogViewModel);

    public void DispatcherInvoke(Action action) => action();

    public void DispatcherRefreshUI() { }

    public void Confirm(string title, string message, Action<bool> onConfirm)
    {
        Add(Confirmations, message);
        // The callback gets ConfirmAnswer synchronously; it is true unless a test changed it.
        onConfirm(ConfirmAnswer);
    }

    public void ShowDirectiveDialog(string title, string message, Action action)
    {
        Add(Messages, $"{title}: {message}");
        action();
    }

    public T LastPopup<T>() where T : DialogViewModel
    {
        // Enumerable.Last throws InvalidOperationException when no popup of type T was shown.
        lock (sync)
            return Popups.OfType<T>().Last();
    }

    public string AllMessages()
    {
        lock (sync)
            return string.Join(Environment.NewLine, Messages);
    }

    private void Add<T>(List<T> list, T item)
    {
        lock (sync)
            list.Add(item);
    }
}

/// <summary>
/// Answers the file and folder dialogs with the next path queued by the test.
/// </summary>
public sealed class ScriptedFileDialogs : ISaveFileDialog, IOpenFileDialog, IFolderSelectorDialog
{
    public Queue<string> Answers { get; } = new();

    /// <summary>
    /// Each call to any of the three dialogs takes the next queued path, in the order the test
    /// queued them.
    /// </summary>
    public Maybe<string> SaveFileDialog(SaveFileSettings saveFileSettings)
        => Answers.Count > 0 ? Maybe<string>.From(Answers.Dequeue()) : Maybe<string>.Nothing;

    public Maybe<string> OpenFileDialog(string title, string fileDescription, string defaultFileLocation, IEnumerable<string> allowedExtensions)
        => Answers.Count > 0 ? Maybe<string>.From(Answers.Dequeue()) : Maybe<string>.Nothing;

    public Maybe<string> SelectFolder(string title, string initialLocation)
        => Answers.Count > 0 ? Maybe<string>.From(Answers.Dequeue()) : Maybe<string>.Nothing;
}

public sealed class RecordingScreenshotSaver : IScreenshotSaver
{
    public List<(object Element, string FileName)> Saved { get; } = new();

    /// <summary>
    /// Records the element and the file name; no file is written.
    /// </summary>
    public void SaveScreenshotFrom(object elementUI, string fileName) => Saved.Add((elementUI, fileName));
}

public sealed class RecordingLanguageService : ILanguageService
{
    /// <summary>
    /// Starts at "en"; SetLanguage only stores the code.
    /// </summary>
    public string Current { get; set; } = "en";

    public void SetLanguage(string languageCode) => Current = languageCode;

    public string GetCurrentLanguageCode() => Current;
}
