/*
 * Record event carrying the instruction view model for which editing was enabled.
 */
using Presentation.ViewModel.ViewModels;

namespace Presentation.ViewModel.Events;

public record EditInstructionEnabledEvent(BaseInstructionViewModel InstructionViewModel);
