/*
 * Tests the suggestion flow of the message step. A script step dialog is opened on a selected
 * device, a message is typed, and SuggestMessage fills a list that the user can pick from or
 * dismiss. The second test covers the refusals and notices: blank text, text that gives no
 * suggestions, and a text service that has been disposed. Visibility flags on the step view model
 * are polled, because results arrive after the command returns.
 */
using Domain.AIAssistants;
using Domain.Exceptions;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.AutomaticScripts.Steps;
using Tests.Harness;
using Xunit;
using static Tests.Jobs.AutomaticScriptsTests;
using static Tests.Jobs.VisualInspectionsTests;

namespace Tests.Jobs;

// Text suggestions for the message step of an automatic script, from the stand-in text assistant
// service through OpenAITextAssistant.
public class AutomaticScriptsSuggestionsTests
{
    [Fact]
    public void Message_step_takes_a_suggestion_derived_from_the_typed_text_or_keeps_the_original()
    {
        using var app = new TestApp();
        var (_, message) = OpenMessageStep(app);

        message.Message = "unplug the kettle";
        message.SuggestMessage.Execute(null);
        TestApp.WaitUntil(() => message.MessageSuggestionsAreVisible);
        // All three suggestions come from the typed text: capitalised with a period, capitalised
        // with an exclamation mark, and upper-cased with an exclamation mark.
        Assert.Equal(["Unplug the kettle.", "Unplug the kettle!", "UNPLUG THE KETTLE!"], message.MessageSuggestions);
        message.SetMessage.Execute("UNPLUG THE KETTLE!");
        Assert.Equal("UNPLUG THE KETTLE!", message.Message);
        // Taking a suggestion replaces the message, marks it as set by suggestion and hides the
        // list.
        Assert.True(message.MessageIsSetBySuggestion);
        Assert.False(message.MessageSuggestionsAreVisible);

        message.Message = "lift the lid";
        message.SuggestMessage.Execute(null);
        TestApp.WaitUntil(() => message.MessageSuggestionsAreVisible);
        // Keeping the original leaves the typed text as it was and also hides the list.
        message.KeepOriginalMessage.Execute(null);
        Assert.Equal("lift the lid", message.Message);
        Assert.False(message.MessageSuggestionsAreVisible);
    }

    [Fact]
    public void Empty_text_is_refused_no_suggestions_and_a_stopped_service_show_their_notices()
    {
        using var app = new TestApp();
        var (add, message) = OpenMessageStep(app);

        message.Message = "   ";
        // Whitespace counts as no text. The command is disabled, Ok shows the invalid-message
        // notice, and the assistant throws a DomainException for a blank string.
        Assert.False(message.SuggestMessage.CanExecute(null));
        add.Ok.Execute(null);
        Assert.Contains(Resources.InvalidMessageField, app.UserInteraction.AllMessages());
        var refused = Assert.Throws<DomainException>(() => app.Get<ITextAssistant>().SuggestLike(" "));
        Assert.Equal("There is no text to make suggestions from.", refused.Message);

        message.Message = "...";
        message.SuggestMessage.Execute(null);
        // Punctuation alone gives no suggestions, which has its own notice and is not shown as a
        // service error.
        TestApp.WaitUntil(() => message.NoSuggestionsMessageIsVisible);
        Assert.False(message.TextAssistantErrorMessageIsVisible);

        // Once the service is disposed, a request ends with the error notice and a retry option,
        // and a direct call returns an Error status instead of throwing.
        app.TextService.Dispose();
        message.Message = "lift the lid";
        message.SuggestMessage.Execute(null);
        TestApp.WaitUntil(() => message.TextAssistantErrorMessageIsVisible && !message.IsTextAssistantAnalysisInProgress);
        Assert.True(message.RetrySuggestIsVisible);
        Assert.Equal(StatusType.Error, app.Get<ITextAssistant>().SuggestLike("lift the lid").Status);
    }

    private static (AddAutomaticScriptStepViewModelDialog, MessageStepViewModel) OpenMessageStep(TestApp app)
    {
        SelectDevice(app);
        OpenSteps(ShowPage(app)).AddLastStep.Execute(null);
        var add = app.UserInteraction.LastPopup<AddAutomaticScriptStepViewModelDialog>();
        // The dialog starts on the continuity socket step, so that choice is cleared before the
        // message step is picked.
        add.ContinuitySocketIsSelected = false;
        add.MessageStepIsSelected = true;
        add.SelectStep.Execute(FlattenStepType.Message);
        return (add, (MessageStepViewModel)add.CurrentStepViewModel);
    }
}
