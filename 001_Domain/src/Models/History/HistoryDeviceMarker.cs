/*
 * Declares an empty record with no members, so instances carry nothing beyond their type.
 */
namespace Domain.Models.History;

public record HistoryDeviceMarker
{ }
