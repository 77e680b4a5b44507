/*
 * Message that a visual inspection was added, compared by value.
 */
using Domain.Models.VisualInspections;

namespace Presentation.ViewModel.Events;

public record VisualInspectionAddedEvent(VisualInspection VisualInspection);
