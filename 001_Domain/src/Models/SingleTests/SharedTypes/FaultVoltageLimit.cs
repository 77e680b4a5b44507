namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Fault Voltage Limit type.
    /// </summary>
    public enum FaultVoltageLimit
    {
        /// <summary>
        /// The underscore lets a member name start with a digit, so _25V means 25 V.
        /// </summary>
        _25V,
        _50V,
        _65V
    }
}
