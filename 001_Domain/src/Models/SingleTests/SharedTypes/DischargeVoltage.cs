namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Discharge voltage.
    /// </summary>
    public enum DischargeVoltage
    {
        #region Elements

        /// <summary>
        /// 34V Discharge Voltage.
        /// </summary>
        _34V,

        /// <summary>
        /// 60V Discharge Voltage.
        /// </summary>
        _60V,

        /// <summary>
        /// 120V Discharge Voltage.
        /// </summary>
        _120V

        #endregion
    }
}
