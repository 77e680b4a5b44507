namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Type of touch leakage standard.
    /// </summary>
    public enum TouchLeakageStandard
    {
        /// <summary>
        /// Standard applied to touch leakage; Unweighted is the first and default member.
        /// </summary>
        Unweighted,
        WeightedPerception,
        WeightedLetGo,
        WeightedForHighFrequency,
        WeldingCircuit
    }
}
