namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Discharge stop criterion type.
    /// </summary>
    public enum StopCriterionType
    {
        /// <summary>
        /// How a discharge test ends; Timer is the first and default member.
        /// </summary>
        Timer, 
        Manual,
        Automatic
    }
}
