namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// RCD time delay type.
    /// </summary>
    public enum RcdTimeDelay
    {
        /// <summary>
        /// S Time delay.
        /// </summary>
        S,
        /// <summary>
        /// G Time delay.
        /// </summary>
        G
    }
}
