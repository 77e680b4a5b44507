/*
 * Sets report orientation to Portrait or Landscape.
 */
namespace Domain.Models
{
    public enum ReportMode
    {
        /// <summary>
        /// Portrait is 0, the enum's default value.
        /// </summary>
        Portrait,
        Landscape
    }
}
