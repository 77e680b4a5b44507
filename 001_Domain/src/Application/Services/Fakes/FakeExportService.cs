/*
 * Export that writes nothing: it ignores every argument and blocks the calling thread for three
 * seconds.
 */
using Domain.Models;

namespace Domain.Application.Services.Fakes;

public class FakeExportService : IExportService<string>
{
    public void Export(string something, Device device, string destinationPath)
    {
        Thread.Sleep(3000);
    }
}
