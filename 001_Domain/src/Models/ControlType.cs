/*
 * Classifies a control as Initial, Periodic or Other.
 */
namespace Domain.Models
{
    public enum ControlType
    {
        /// <summary>
        /// Initial is 0, the enum's default value.
        /// </summary>
        Initial,
        Periodic,
        Other
    }
}
