namespace Common.Helpers;

/// <summary>
/// The system clock.
/// </summary>
public class Clock : IClock
{
    public DateTime Now => DateTime.Now;
}
