/*
 * Supplies the MinimumRequiredFrimwareVersion string used for version checks.
 */
namespace Domain.Application.Services;

public interface IDeviceVersionCheckerContext
{
    string MinimumRequiredFrimwareVersion { get; }
}
