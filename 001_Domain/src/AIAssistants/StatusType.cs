/*
 * Status a suggestions result reports: suggestions present, none found, or failure.
 */
namespace Domain.AIAssistants;

public enum StatusType
{
    Available,
    Empty,
    Error
}
