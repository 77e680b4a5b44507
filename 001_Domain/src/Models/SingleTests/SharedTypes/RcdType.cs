namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// RCD type.
    /// </summary>
    public enum RcdType
    {
        /// <summary>
        /// RCD kinds that can be tested; A is the default value.
        /// </summary>
        A,
        AC,
        B
    }
}
