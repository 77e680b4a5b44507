namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Nominal voltage type.
    /// </summary>
    public enum NominalVoltage
    {
        /// <summary>
        /// 100V Nominal Voltage.
        /// </summary>
        _100V,

        /// <summary>
        /// 250V Nominal Voltage.
        /// </summary>
        _250V,

        /// <summary>
        /// 500V Nominal Voltage.
        /// </summary>
        _500V,

        /// <summary>
        /// 1000V Nominal Voltage.
        /// </summary>
        _1000V
    }
}
