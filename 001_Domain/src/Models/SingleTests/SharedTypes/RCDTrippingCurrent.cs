namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// RCD tripping current type.
    /// </summary>
    public enum RCDTrippingCurrent
    {
        /// <summary>
        /// UserDefined comes first, so an unset value means a user defined current.
        /// </summary>
        UserDefined,
        _10mA,
        _30mA,
        _100mA,
        _300mA,
        _500mA,
        _1000mA
    }
}
