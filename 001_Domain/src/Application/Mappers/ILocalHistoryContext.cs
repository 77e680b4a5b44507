/*
 * Supplies the directory path used for locally stored history.
 */
namespace Domain.Application.Mappers;

public interface ILocalHistoryContext
{
    string LocalHistoryDirectory { get; }
}
