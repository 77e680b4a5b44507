namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Electrical network type.
    /// </summary>
    public enum ElectricalNetwork
    {
        /// <summary>
        /// Supply network the test runs on; SinglePhase is the default value.
        /// </summary>
        SinglePhase,
        ThreePhase
    }
}
