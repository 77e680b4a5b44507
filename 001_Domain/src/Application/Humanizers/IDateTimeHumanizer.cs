/*
 * Contract that turns a DateTime into a display string.
 */
namespace Domain.Application.Humanizers;

public interface IDateTimeHumanizer
{
    string Humanize(DateTime dateTime);
}
