namespace Domain.Models.SingleTests
{
    /// <summary>
    /// Types of single test.
    /// </summary>
    public enum SingleTestType
    {
        /// <summary>
        /// Continuity External. 
        /// </summary>
        ContinuityExternal,
        /// <summary>
        /// Continuity Socket. 
        /// </summary>
        ContinuitySocket,
        /// <summary>
        /// Insulation External. 
        /// </summary>
        InsulationExternal, 
        /// <summary>
        /// Insulation Socket. 
        /// </summary>
        InsulationSocket,
        /// <summary>
        /// Dielectric Single Voltage.
        /// </summary>
        DielectricSingleVoltage,
        /// <summary>
        /// Dielectric Ramp.
        /// </summary>
        DielectricRamp,
        /// <summary>
        /// RCD No Trip. 
        /// </summary>
        RCDNoTrip,
        /// <summary>
        /// RCD Pulse. 
        /// </summary>
        RCDPulse,
        /// <summary>
        /// RCD Ramp. 
        /// </summary>
        RCDRamp,
        /// <summary>
        /// Loop Impedance. 
        /// </summary>
        LoopImpedance, 
        /// <summary>
        /// Line Impedance. 
        /// </summary>
        LineImpedance,
        /// <summary>
        /// Power Socket. 
        /// </summary>
        PowerSocket,
        /// <summary>
        /// Power Clamp. 
        /// </summary>
        PowerClamp,
        /// <summary>
        /// Power and Leakage. 
        /// </summary>
        PowerAndLeakage,
        /// <summary>
        /// Leakage Direct Socket. 
        /// </summary>
        LeakageDirectSocket, 
        /// <summary>
        /// Leakage Direct Clamp. 
        /// </summary>
        LeakageDirectClamp,
        /// <summary>
        /// Leakage Differential Socket.
        /// </summary>
        LeakageDifferentialSocket, 
        /// <summary>
        /// Leakage Differential Clamp. 
        /// </summary>
        LeakageDifferentialClamp,
        /// <summary>
        /// Leakage Substitution. 
        /// </summary>
        LeakageSubstitution, 
        /// <summary>
        /// Touch Leakage Socket. 
        /// </summary>
        TouchLeakageSocket,
        /// <summary>
        /// Touch Leakage Tripod. 
        /// </summary>
        TouchLeakageTripod, 
        /// <summary>
        /// Discharge Socket. 
        /// </summary>
        DischargeSocket,
        /// <summary>
        /// Discharge Tripod. 
        /// </summary>
        DischargeTripod,
        /// <summary>
        /// Phase Rotation. 
        /// </summary>
        PhaseRotation
    }
}
