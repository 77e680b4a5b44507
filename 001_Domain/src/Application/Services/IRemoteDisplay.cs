/*
 * Contract to start remote display for a device and stop it, with events for image changes and
 * failures.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IRemoteDisplay
{
    void StartRemote(Device device);
    void StopRemote();
    event EventHandler<RemoteDisplayImageEventArgs> RemoteDisplayImageChanged;
    event EventHandler<FailedRemoteDisplayEventArgs> FailedRemoteDisplayEventArgs;
}
