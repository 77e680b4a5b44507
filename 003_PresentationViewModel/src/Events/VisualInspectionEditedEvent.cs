/*
 * Record event carrying an edited visual inspection together with a separate InitialName string.
 */
using Domain.Models.VisualInspections;

namespace Presentation.ViewModel.Events;

public record VisualInspectionEditedEvent (
    VisualInspection VisualInspection,
    string InitialName);
