namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Test wire type.
    /// </summary>
    public enum WireType
    {
        /// <summary>
        /// Number of test leads; TwoWires is the default value.
        /// </summary>
        TwoWires,
        FourWires
    }
}
