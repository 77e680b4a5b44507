/*
 * Report generator that produces nothing: Generate only blocks the calling thread one second.
 */
using Domain.Models;

namespace Domain.Application.Services.Fakes;

public class FakeReportGenerator : IReportGenerator
{
    public void Generate(ReportGenerationInfo reportGenerationInfo)
    {
        DoNothing();
    }

    private static void DoNothing() 
    { 
        Thread.Sleep(1000);
    }
}
