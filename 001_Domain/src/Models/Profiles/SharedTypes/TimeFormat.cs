namespace Domain.Models.Profiles.SharedTypes
{
    /// <summary>
    /// Determine the time format.
    /// </summary>
    public enum TimeFormat
    {
        /// <summary>
        /// 12 hours (AM/PM)
        /// </summary>
        AM_PM,
        /// <summary>
        /// 24 hours
        /// </summary>
        _24h
    }
}
