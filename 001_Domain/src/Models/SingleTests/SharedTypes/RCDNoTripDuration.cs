namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// RCD No trip duration.
    /// </summary>
    public enum RCDNoTripDuration
    {
        /// <summary>
        /// Duration of the RCD no trip test; OneSecond is the default value.
        /// </summary>
        OneSecond,
        TwoSeconds
    }
}
