namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Impedance Limit selection type.
    /// </summary>
    public enum LineImpedanceLimitSelection
    {
        /// <summary>
        /// Quantity the line impedance limit is set on; Zi is the default.
        /// </summary>
        Zi,
        Ik,
        Isc
    }
}
