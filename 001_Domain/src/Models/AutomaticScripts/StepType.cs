namespace Domain.Models.AutomaticScripts
{
    /// <summary>
    /// All Automatic Script step type.
    /// </summary>
    public enum StepType
    {
        /// <summary>
        /// A single test.
        /// </summary>
        SingleTest,
        /// <summary>
        /// A visual inspection using content media and a input check item component.
        /// </summary>
        VisualInspection,
        /// <summary>
        /// A solo picture using content media component.
        /// </summary>
        Image,
        /// <summary>
        /// A solo information message.
        /// </summary>
        Message
    }
}
