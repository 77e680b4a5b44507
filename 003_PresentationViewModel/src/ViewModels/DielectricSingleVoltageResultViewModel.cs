/*
 * Formats one stored dielectric single-voltage measurement for display. It follows the ramp view's
 * layout but has four setting rows and no ramp phases. The constructor extracts the typed result
 * and its settings once. Results and Settings then build new lists on every read. Each measured
 * row is highlighted only when the result's HighlightedPropertyName equals the nameof of the
 * property it shows, and every value string comes from the inherited Humanize.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;
using SingleVoltageModel = Domain.Models.SingleTests.DielectricSingleVoltage;

namespace Presentation.ViewModel.ViewModels;
public class DielectricSingleVoltageResultViewModel : SingleTestResultViewModel
{
    /// <summary>
    /// Typed measurement shared by the Get* methods.
    /// </summary>
    private readonly DielectricSingleVoltageResult dielectricSingleVoltageResult;
    /// <summary>
    /// Single-voltage parameters the test ran with, read by the setting properties.
    /// </summary>
    private readonly SingleVoltageModel settings;

    public DielectricSingleVoltageResultViewModel(MeasureResult measureResult,
                                          IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
    {
        // Reads the inherited MeasureResult, set before this body runs, and picks the
        // single-voltage result type.
        dielectricSingleVoltageResult = MeasureResult.GetResult<DielectricSingleVoltageResult>();
        Name = dielectricSingleVoltageResult.Name;
        // The ! only hides the nullable warning; a null Settings would fail on the first setting
        // read.
        settings = dielectricSingleVoltageResult.Settings!;
    }

    protected override IEnumerable<ResultItem> Results
    {
        get
        {
            // Six rows in this order, rebuilt on every get.
            return new List<ResultItem>
            {
                GetCurrent(),
                GetAppliedVoltage(),
                GetMaximumCurrent(),
                GetInputVoltage(),
                GetInputVoltageFrequenceInHertz(),
                GetElapsedTime()
            };
        }
    }

    public override IEnumerable<KeyValuePair<string, string>> Settings
    {
        get
        {
            // Always four rows: both intensity limits, the nominal voltage and the duration, with
            // no conditional entry.
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(HighIntensityTitle, HighIntensity),
                new KeyValuePair<string, string>(LowIntensityTitle, LowIntensity),
                new KeyValuePair<string, string>(NominalVoltageTitle, NominalVoltage),
                new KeyValuePair<string, string>(StopCriterionDurationTitle, StopCriterionDuration)
            };
        }
    }

    private ResultItem GetCurrent()
    {
        string titleCurrent = Resources.Current;
        // The ampere symbol comes from Resources here, not from a literal as in the ramp view's
        // measured rows.
        string valueCurrent = Humanize(dielectricSingleVoltageResult.CurrentInAmpere, Resources.AmpereSymbolUpperCase);
        // The row is highlighted when the stored name is exactly "CurrentInAmpere";
        // "MaxCurrentInAmpere" matches only the maximum-current row.
        bool isHighLight = dielectricSingleVoltageResult.HighlightedPropertyName == nameof(dielectricSingleVoltageResult.CurrentInAmpere);
        return new ResultItem(titleCurrent, valueCurrent, isHighLight);
    }
    private ResultItem GetAppliedVoltage()
    {
        string titleResistance = Resources.AppliedVoltage;
        string valueResistance = Humanize(dielectricSingleVoltageResult.AppliedVoltageInVolt, Resources.VoltSymbolUpperCase);
        bool isHighLight = dielectricSingleVoltageResult.HighlightedPropertyName == nameof(dielectricSingleVoltageResult.AppliedVoltageInVolt);
        return new ResultItem(titleResistance, valueResistance, isHighLight);
    }

    private ResultItem GetMaximumCurrent()
    {
        string titleMaxResistance = Resources.MaximumCurrent;
        string valueMaxResistance = Humanize(dielectricSingleVoltageResult.MaxCurrentInAmpere, Resources.AmpereSymbolUpperCase);
        bool isHighLight = dielectricSingleVoltageResult.HighlightedPropertyName == nameof(dielectricSingleVoltageResult.MaxCurrentInAmpere);
        return new ResultItem(titleMaxResistance, valueMaxResistance, isHighLight);
    }

    private ResultItem GetInputVoltage()
    {
        string titleInputVoltage = Resources.InputVoltage;
        string valueInputVoltage = Humanize(dielectricSingleVoltageResult.InitialInputVoltageInVolt, Resources.VoltSymbolUpperCase);
        bool isHighLight = dielectricSingleVoltageResult.HighlightedPropertyName == nameof(dielectricSingleVoltageResult.InitialInputVoltageInVolt);
        return new ResultItem(titleInputVoltage, valueInputVoltage, isHighLight);
    }

    private ResultItem GetInputVoltageFrequenceInHertz()
    {
        string titleInputVoltageFrequency = Resources.InputVoltageFrequency;
        string valueInputVoltageFrequency = Humanize(dielectricSingleVoltageResult.InitialInputVoltageFrequenceInHertz, "Hz");
        bool isHighLight = dielectricSingleVoltageResult.HighlightedPropertyName == nameof(dielectricSingleVoltageResult.InitialInputVoltageFrequenceInHertz);
        return new ResultItem(titleInputVoltageFrequency, valueInputVoltageFrequency, isHighLight);
    }

    private ResultItem GetElapsedTime()
    {
        string titleTime = Resources.ElapsedTime;
        // The elapsed time is formatted without a unit argument.
        string valueTime = Humanize(dielectricSingleVoltageResult.ElapsedTime);
        bool isHighLight = dielectricSingleVoltageResult.HighlightedPropertyName == nameof(dielectricSingleVoltageResult.ElapsedTime);
        return new ResultItem(titleTime, valueTime, isHighLight);
    }

    public string HighIntensityTitle => Resources.HighLimitIntensity;

    public string HighIntensity => Humanize(settings.HighIntensity, Resources.AmpereSymbolUpperCase);

    public string LowIntensityTitle => Resources.LowLimitIntensity;

    public string LowIntensity => Humanize(settings.LowIntensity, Resources.AmpereSymbolUpperCase);

    public string NominalVoltageTitle => Resources.NominalVoltage;

    public string NominalVoltage => Humanize(settings.NominalVoltage, Resources.VoltSymbolUpperCase);

    public string StopCriterionDurationTitle => Resources.Duration;

    /// <summary>
    /// Expression-bodied, so the duration is reformatted on every read.
    /// </summary>
    public string StopCriterionDuration => Humanize(settings.StopCriterionDuration);
}
