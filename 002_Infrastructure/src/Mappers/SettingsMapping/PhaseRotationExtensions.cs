/*
 * Builds a PhaseRotationResult from a stored result object: rotation as an optional string, three
 * line-to-line voltages and frequency from "Values", plus description, status and execution time
 * from GetResultInfo; no "Settings" node is read.
 */
using System.Text.Json.Nodes;
using Common;
using Infrastructure.Helpers;
using Domain.Models.History.SingleTestResults;
using Infrastructure.Mappers.MeasureResultsMapping;

namespace Infrastructure.Mappers.SettingsMapping;

public static class PhaseRotationExtensions
{
    public static PhaseRotationResult ParsePhaseRotationResult(this JsonObject rootNode)
    {
        var valuesNode = rootNode["Values"]!;
        Maybe<string> phaseRotation = valuesNode["Rotation"].ToString().ParseOptionalValue();
        Maybe<double> u12 = valuesNode["U12"].ToString().ParseVolt();
        Maybe<double> u23 = valuesNode["U23"].ToString().ParseVolt();
        Maybe<double> u31 = valuesNode["U31"].ToString().ParseVolt();
        Maybe<double> f = valuesNode["F"].ToString().ParseHertz();

        TestResultInfo results = rootNode.GetResultInfo();
        return new PhaseRotationResult(results.Description, results.Status, results.ExecutedAt, phaseRotation, u12, u23, u31, f);
    }
}
