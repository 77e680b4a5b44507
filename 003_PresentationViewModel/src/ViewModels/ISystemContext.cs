/*
 * Exposes the current culture and a version string, both marked with CheckTranslatibilityIgnore.
 */
using Domain;

namespace Presentation.ViewModel.ViewModels;

public interface ISystemContext
{
    [CheckTranslatibilityIgnore] System.Globalization.CultureInfo Culture { get; }
    [CheckTranslatibilityIgnore] string Version { get; }
}
