namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Rated current type.
    /// </summary>
    public enum NominalCurrent
    {
        /// <summary>
        /// 100mA Rated Current.
        /// </summary>
        _100mA,

        /// <summary>
        /// 200mA Rated Current.
        /// </summary>
        _200mA,

        /// <summary>
        /// 10A Rated Current.
        /// </summary>
        _10A,

        /// <summary>
        /// 25A Rated Current.
        /// </summary>
        _25A
    }
}
