/*
 * Chooses between a Detailed and an Abridged screen layout.
 */
namespace Domain.Models.Profiles.SharedTypes
{
    public enum ScreenLayout
    {
        /// <summary>
        /// Detailed is 0, the enum's default value.
        /// </summary>
        Detailed,
        Abridged
    }
}
