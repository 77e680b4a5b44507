namespace Domain.Models.Profiles.SharedTypes
{
    /// <summary>
    /// Determine the date and time format.
    /// </summary>
    public enum DateFormat
    {
        /// <summary>
        /// YYYY-MM-DD
        /// </summary>
        YearMonthDay,
        /// <summary>
        /// DD/MM/YYYY
        /// </summary>
        DayMonthYear,
        /// <summary>
        /// MM/DD/YYYY
        /// </summary>
        MonthDayYear
    }
}
