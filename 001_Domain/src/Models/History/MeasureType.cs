namespace Domain.Models.History
{
    /// <summary>
    /// Measure type.
    /// </summary>
    public enum MeasureType
    {
        /// <summary>
        /// A single test.
        /// </summary>
        SingleTest,
        /// <summary>
        /// A single visual inspection.
        /// </summary>
        VisualInspection,
        /// <summary>
        /// An automatic script.
        /// </summary>
        AutomaticScript
    }
}
