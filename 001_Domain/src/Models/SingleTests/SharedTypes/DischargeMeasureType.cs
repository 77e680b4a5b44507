namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Measure type.
    /// </summary>
    public enum DischargeMeasureType
    {
        /// <summary>
        /// Socket measure type.
        /// </summary>
        Socket,
        /// <summary>
        /// Tripod measure type.
        /// </summary>
        Tripod
    }
}
