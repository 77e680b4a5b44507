/*
 * Formats one stored dielectric ramp measurement for display as six measured rows and seven
 * setting rows. The constructor extracts the typed result and its settings once, and both getters
 * build new lists from those fields on each read. Measured rows carry a highlight flag, set when
 * the result's HighlightedPropertyName equals the nameof of the shown property. Setting rows are
 * plain title and value pairs. Every value comes from the inherited Humanize, with a unit symbol
 * wherever one is passed.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;
using DielectricRampModel = Domain.Models.SingleTests.DielectricRamp;

namespace Presentation.ViewModel.ViewModels;
public class DielectricRampResultViewModel : SingleTestResultViewModel
{
    /// <summary>
    /// Typed measurement read by every Get* method below.
    /// </summary>
    private readonly DielectricRampResult dielectricRampResult;
    /// <summary>
    /// Ramp parameters the test ran with, read by the public setting properties.
    /// </summary>
    private readonly DielectricRampModel settings;

    public DielectricRampResultViewModel(MeasureResult measureResult,
                                          IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
    {
        // Uses the inherited MeasureResult, already set by the base constructor; the generic
        // argument picks the ramp result type.
        dielectricRampResult = MeasureResult.GetResult<DielectricRampResult>();
        Name = dielectricRampResult.Name;
        // The ! suppresses only the compiler warning; a null Settings would throw on the first
        // setting property read.
        settings = dielectricRampResult.Settings!;
    }

    protected override IEnumerable<ResultItem> Results
    {
        get
        {
            // Current comes first here, before applied voltage, and the list is rebuilt on every
            // get.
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
            // Limits come first, then the two voltage levels, then the three phases in run order:
            // ramp up, test, ramp down. No entry is conditional, so there are always seven.
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(HighIntensityTitle, HighIntensity),
                new KeyValuePair<string, string>(LowIntensityTitle, LowIntensity),
                new KeyValuePair<string, string>(StartingVoltageTitle, StartingVoltage),
                new KeyValuePair<string, string>(NominalVoltageTitle, NominalVoltage),
                new KeyValuePair<string, string>(RampUpDurationTitle, RampUpDuration),
                new KeyValuePair<string, string>(RampTestDurationTitle, RampTestDuration),
                new KeyValuePair<string, string>(RampDownDurationTitle, RampDownDuration)
            };
        }
    }

    private ResultItem GetCurrent()
    {
        string titleCurrent = Resources.Current;
        // Measured currents use the literal "A", while the intensity limits in Settings use
        // Resources.AmpereSymbolUpperCase, so they read differently wherever that resource text is
        // not "A".
        string valueCurrent = Humanize(dielectricRampResult.CurrentInAmpere, "A");
        bool isHighLight = dielectricRampResult.HighlightedPropertyName == nameof(dielectricRampResult.CurrentInAmpere);
        return new ResultItem(titleCurrent, valueCurrent, isHighLight);
    }
    private ResultItem GetAppliedVoltage()
    {
        string titleResistance = Resources.AppliedVoltage;
        string valueResistance = Humanize(dielectricRampResult.AppliedVoltageInVolt, Resources.VoltSymbolUpperCase);
        bool isHighLight = dielectricRampResult.HighlightedPropertyName == nameof(dielectricRampResult.AppliedVoltageInVolt);
        return new ResultItem(titleResistance, valueResistance, isHighLight);
    }

    private ResultItem GetMaximumCurrent()
    {
        string titleMaxResistance = Resources.MaximumCurrent;
        // Keyed on MaxCurrentInAmpere, so a highlight on CurrentInAmpere does not also mark this
        // row.
        string valueMaxResistance = Humanize(dielectricRampResult.MaxCurrentInAmpere, "A");
        bool isHighLight = dielectricRampResult.HighlightedPropertyName == nameof(dielectricRampResult.MaxCurrentInAmpere);
        return new ResultItem(titleMaxResistance, valueMaxResistance, isHighLight);
    }

    private ResultItem GetInputVoltage()
    {
        string titleInputVoltage = Resources.InputVoltage;
        string valueInputVoltage = Humanize(dielectricRampResult.InitialInputVoltageInVolt, Resources.VoltSymbolUpperCase);
        bool isHighLight = dielectricRampResult.HighlightedPropertyName == nameof(dielectricRampResult.InitialInputVoltageInVolt);
        return new ResultItem(titleInputVoltage, valueInputVoltage, isHighLight);
    }

    private ResultItem GetInputVoltageFrequenceInHertz()
    {
        string titleInputVoltageFrequency = Resources.InputVoltageFrequency;
        string valueInputVoltageFrequency = Humanize(dielectricRampResult.InitialInputVoltageFrequenceInHertz, "Hz");
        bool isHighLight = dielectricRampResult.HighlightedPropertyName == nameof(dielectricRampResult.InitialInputVoltageFrequenceInHertz);
        return new ResultItem(titleInputVoltageFrequency, valueInputVoltageFrequency, isHighLight);
    }

    private ResultItem GetElapsedTime()
    {
        string titleTime = Resources.ElapsedTime;
        // No unit is passed; Humanize alone decides how the time is written.
        string valueTime = Humanize(dielectricRampResult.ElapsedTime);
        bool isHighLight = dielectricRampResult.HighlightedPropertyName == nameof(dielectricRampResult.ElapsedTime);
        return new ResultItem(titleTime, valueTime, isHighLight);
    }

    public string StartingVoltageTitle => Resources.StartingVoltage;

    public string StartingVoltage => Humanize(settings.StartingVoltage, Resources.VoltSymbolUpperCase);

    public string NominalVoltageTitle => Resources.NominalVoltage;

    public string NominalVoltage => Humanize(settings.NominalVoltage, Resources.VoltSymbolUpperCase);

    public string RampDownDurationTitle => Resources.RampDownDuration;

    /// <summary>
    /// The durations are passed without a unit, like the elapsed time.
    /// </summary>
    public string RampDownDuration => Humanize(settings.RampDownDuration);

    /// <summary>
    /// Uses the generic Duration title, while the value is the settings' TestDuration.
    /// </summary>
    public string RampTestDurationTitle => Resources.Duration;

    public string RampTestDuration => Humanize(settings.TestDuration);

    public string RampUpDurationTitle => Resources.RampUpDuration;

    public string RampUpDuration => Humanize(settings.RampUpDuration);

    public string LowIntensityTitle => Resources.LowLimitIntensity;

    public string LowIntensity => Humanize(settings.LowIntensity, Resources.AmpereSymbolUpperCase);

    public string HighIntensityTitle => Resources.HighLimitIntensity;

    public string HighIntensity => Humanize(settings.HighIntensity, Resources.AmpereSymbolUpperCase);
}
