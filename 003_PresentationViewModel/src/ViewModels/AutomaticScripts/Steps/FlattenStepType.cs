/*
 * Lists the step kinds of an automatic script as one flat enumeration. Each measurement variant
 * (socket, clamp, tripod, external) has its own member, next to non-measurement steps such as
 * image, message and visual inspection. Member order sets the underlying integer values, so
 * reordering or inserting members changes those values.
 */
namespace Presentation.ViewModel.ViewModels.AutomaticScripts.Steps;

public enum FlattenStepType
{
    ContinuityExternal,
    ContinuitySocket,
    InsulationExternal,
    InsulationSocket,
    DielectricSingleVoltage,
    DielectricRamp,
    RCDNoTrip,
    RCDPulse,
    RCDRamp,
    LoopImpedance,
    LineImpedance,
    PowerSocket,
    PowerClamp,
    PowerAndLeakage,
    LeakageDirectSocket,
    LeakageDirectClamp,
    LeakageDifferentialSocket,
    LeakageDifferentialClamp,
    LeakageSubstitution,
    TouchLeakageSocket,
    TouchLeakageTripod,
    DischargeSocket,
    DischargeTripod,
    PhaseRotation,
    Image,
    Message,
    VisualInspection,
}
