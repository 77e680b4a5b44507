/*
 * Names two connection modes, Wifi and Usb.
 */
namespace Domain.Models
{
    public enum ConnectionMode
    {
        /// <summary>
        /// Wifi is 0, the enum's default value.
        /// </summary>
        Wifi,
        Usb
    }
}
