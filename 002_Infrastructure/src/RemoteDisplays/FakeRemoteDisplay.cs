/*
 * Simulates a remote display without a device. StartRemote starts a timer that fires at once and
 * then every 600 ms. Each tick reads the next of four PNG files from a folder under the
 * application base directory and raises RemoteDisplayImageChanged with the file's Base64 content.
 * About one tick in ten also raises the failure event. StopRemote disposes the timer.
 */
using Domain.Application.Services;
using Domain.Models;

namespace Infrastructure.RemoteDisplays;

public class FakeRemoteDisplay : IRemoteDisplay
{
    public string ImagesFolder = "Themes/Images/FakeImages/";

    public event EventHandler<RemoteDisplayImageEventArgs>? RemoteDisplayImageChanged;
    public event EventHandler<FailedRemoteDisplayEventArgs>? FailedRemoteDisplayEventArgs;

    private readonly string[] imageFiles = ["circle-1.png", "circle-2.png", "circle-3.png", "circle-4.png"];
    private Timer? timer;
    private int imageIndex;

    public FakeRemoteDisplay()
    {
    }

    void OnTimerElapsed(object? state)
    {
        var args = new RemoteDisplayImageEventArgs(GetNextImage());

        RemoteDisplayImageChanged?.Invoke(this, args);

        // Next(0, 10) returns a number from 0 to 9, so the failure event fires on a tick with a
        // chance of one in ten.
        if (new Random().Next(0, 10) == 0)
        {
            FailedRemoteDisplayEventArgs?.Invoke(this, new FailedRemoteDisplayEventArgs(new Exception()));
        }
    }

    private string GetNextImage()
    {
        string image = imageFiles[imageIndex];
        // The index wraps around: after the fourth file, at index 3, (3 + 1) % 4 gives 0, and the
        // cycle starts again.
        imageIndex = (imageIndex + 1) % imageFiles.Length;

        string pathToImage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ImagesFolder, image);
        byte[] imageBytes = File.ReadAllBytes(pathToImage);
        string imageInBase64 = Convert.ToBase64String(imageBytes);

        return imageInBase64;
    }

    public void StartRemote(Device device)
    {
        imageIndex = 0;
        timer = new Timer(OnTimerElapsed, null, 0, 600);
    }

    public void StopRemote()
    {
        timer!.Dispose();
    }
}
