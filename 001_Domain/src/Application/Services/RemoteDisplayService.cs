/*
 * Event argument types for a remote display. One carries an image as a Base64 string; the other
 * carries the exception behind a failure.
 */
namespace Domain.Application.Services;

public class RemoteDisplayImageEventArgs : EventArgs
{
    public string ImageInBase64 { get; }

    public RemoteDisplayImageEventArgs(string imageData)
    {
        ImageInBase64 = imageData;
    }
}

public  class FailedRemoteDisplayEventArgs : EventArgs
{
    public Exception Exception { get; }

    public FailedRemoteDisplayEventArgs(Exception exception)
    {
        Exception = exception;
    }
}
