/*
 * Runs a remote display session with a device through the ConnectionGateway. StartRemote sends the
 * start command through a visitor, then starts a background loop. Every 100 ms the loop runs
 * FindRemoteDisplayVisitor against the device and raises RemoteDisplayImageChanged with the image
 * the visitor holds. Any exception during a capture ends the loop and raises the failure event.
 * StopRemote cancels the loop and sends the stop command, and Dispose calls StopRemote before
 * disposing the lock.
 */
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using FluentFTP.Exceptions;
using Infrastructure.Connection;

namespace Infrastructure.RemoteDisplays;

public class RemoteDisplay : IRemoteDisplay, IDisposable
{
    public event EventHandler<RemoteDisplayImageEventArgs>? RemoteDisplayImageChanged;
    public event EventHandler<FailedRemoteDisplayEventArgs>? FailedRemoteDisplayEventArgs;

    /// <summary>
    /// Lets only one capture use the gateway and the shared visitor at a time.
    /// </summary>
    private readonly SemaphoreSlim screenCaptureLock = new SemaphoreSlim(1, 1);
    private readonly ConnectionGateway connectionGateway;
    private FindRemoteDisplayVisitor? findRemoteDisplayVisitor;
    private Device? connectedDevice;
    private CancellationTokenSource? cancellationTokenSource;
    /// <summary>
    /// Set to false by a failed capture or by StopRemote; the loop checks it together with the
    /// cancellation token.
    /// </summary>
    private bool isPollingActive;
    private const int ScreenRefreshIntervalMs = 100;

    public RemoteDisplay(ConnectionGateway connectionGateway)
    {
        this.connectionGateway = connectionGateway
            ?? throw new ArgumentNullException(nameof(connectionGateway));
    }

    public void StartRemote(Device device)
    {
        try
        {
            // Any failure in this block, including a null device or a failed start command,
            // reaches the caller wrapped in InfrastructureException.
            connectedDevice = device ?? throw new ArgumentNullException(nameof(device));
            StartRemoteDisplayVisitor startRemoteVisitor = new();

            connectionGateway.Accept(startRemoteVisitor, device);
            StartPolling();
        }
        catch (Exception ex)
        {
            throw new InfrastructureException("Failed to start remote display session.", ex);
        }
    }

    private void StartPolling()
    {
        // One visitor is reused for every capture, so the last image it found carries over from
        // one poll to the next.
        findRemoteDisplayVisitor = new FindRemoteDisplayVisitor();
        cancellationTokenSource = new CancellationTokenSource();
        isPollingActive = true;
        // The task is not awaited, so StartRemote returns at once while polling keeps running in
        // the background.
        _ = PollRemoteDisplayAsync(cancellationTokenSource.Token);
    }

    private async Task PollRemoteDisplayAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested && isPollingActive)
        {
            await CaptureAndSendScreenImageAsync(cancellationToken);

            try
            {
                // The delay starts after each capture finishes, so the time between images is 100
                // ms plus the capture time. A cancel during the delay throws
                // TaskCanceledException, which ends the loop.
                await Task.Delay(ScreenRefreshIntervalMs, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                break;
            }
        }
    }

    private async Task CaptureAndSendScreenImageAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
            return;

        await screenCaptureLock.WaitAsync(cancellationToken);
        try
        {
            connectionGateway.Accept(findRemoteDisplayVisitor!, connectedDevice!);
            string? base64Image = findRemoteDisplayVisitor!.RemoteDisplayImageInBase64;
            // Events are raised with a null sender, and the image can be null if no frame has been
            // found yet.
            RemoteDisplayImageChanged?.Invoke(null, new RemoteDisplayImageEventArgs(base64Image));
        }
        catch (FtpCommandException ex)
        {
            // After a failed capture the loop does not retry: it waits out the current delay and
            // then exits because the flag is false.
            isPollingActive = false;
            FailedRemoteDisplayEventArgs?.Invoke(null, new FailedRemoteDisplayEventArgs(ex));
        }
        catch (FtpException ex)
        {
            isPollingActive = false;
            FailedRemoteDisplayEventArgs?.Invoke(null, new FailedRemoteDisplayEventArgs(ex));
        }
        catch (Exception ex)
        {
            isPollingActive = false;
            FailedRemoteDisplayEventArgs?.Invoke(null, new FailedRemoteDisplayEventArgs(ex));
        }
        finally
        {
            screenCaptureLock.Release();
        }
    }

    public void StopRemote()
    {
        try
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
            isPollingActive = false;

            StopRemoteDisplayVisitor stopRemoteDisplayVisitor = new();
            // The stop command is sent even when polling has already ended on its own after a
            // failure.
            connectionGateway.Accept(stopRemoteDisplayVisitor, connectedDevice!);
        }
        catch (Exception ex)
        {
            throw new InfrastructureException("Failed to stop remote display session.", ex);
        }
    }

    public void Dispose()
    {
        StopRemote();
        screenCaptureLock.Dispose();
        GC.SuppressFinalize(this);
    }
}
