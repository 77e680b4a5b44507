namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Impedance Limit selection type.
    /// </summary>
    public enum LoopImpedanceLimitSelection
    {
        /// <summary>
        /// Quantity the loop impedance limit is set on; Zs is the default.
        /// </summary>
        Zs,
        Ik,
        Isc
    }
}
