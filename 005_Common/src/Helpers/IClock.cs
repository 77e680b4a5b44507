/*
 * Supplies the current time behind an interface so it can be substituted.
 */
namespace Common.Helpers;

public interface IClock
{
    DateTime Now { get; }
}
