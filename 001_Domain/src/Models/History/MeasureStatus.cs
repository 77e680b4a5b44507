namespace Domain.Models.History
{
    /// <summary>
    /// Measure status type.
    /// </summary>
    public enum MeasureStatus
    {
        /// <summary>
        /// Not Applicable (Default State).
        /// </summary>
        NotApplicable,
        /// <summary>
        /// Not Performed.
        /// </summary>
        NotPerformed,
        /// <summary>
        /// Test Aborted.
        /// </summary>
        Aborted,
        /// <summary>
        /// Test Failed.
        /// </summary>
        Failed,
        /// <summary>
        /// Test Performed.
        /// </summary>
        Performed,
        /// <summary>
        /// Test Success.
        /// </summary>
        Success
    }
}
