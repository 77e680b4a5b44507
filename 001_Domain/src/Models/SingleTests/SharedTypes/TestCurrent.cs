/*
 * Marks a test current as Trip or NoTrip.
 */
namespace Domain.Models.SingleTests.SharedTypes
{
    public enum TestCurrent
    {
        /// <summary>
        /// Trip is 0, the enum's default value.
        /// </summary>
        Trip,
        NoTrip
    }
}
