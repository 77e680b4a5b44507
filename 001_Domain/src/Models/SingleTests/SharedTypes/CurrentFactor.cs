namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Current factor type.
    /// </summary>
    public enum CurrentFactor
    {
        /// <summary>
        /// The prefix x and the underscore spell the multiplier, so x0_5 means half.
        /// </summary>
        x0_5,
        x1,
        x2,
        x4,
        x5,
        x10
    }
}
