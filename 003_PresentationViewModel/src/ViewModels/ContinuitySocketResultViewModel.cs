/*
 * Turns one stored continuity-socket measurement into display rows. The constructor pulls out the
 * typed result and its settings once. After that, the Results and Settings getters rebuild fresh
 * lists on every read from those two fields. Each row pairs a localized title with a value
 * formatted by the inherited Humanize. A measured row is highlighted when the result's
 * HighlightedPropertyName equals the nameof of the property it shows. Settings adds a duration row
 * only for the timer stop criterion.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;
using ContinuitySocketModel = Domain.Models.SingleTests.ContinuitySocket;

namespace Presentation.ViewModel.ViewModels;

public class ContinuitySocketResultViewModel : SingleTestResultViewModel
{
    /// <summary>
    /// Typed measurement read by every Get* method; it is fixed after construction.
    /// </summary>
    private readonly ContinuitySocketResult continuitySocketResult;
    /// <summary>
    /// Parameters the test ran with; all the public setting strings below are read from it.
    /// </summary>
    private readonly ContinuitySocketModel settings;

    public ContinuitySocketResultViewModel(MeasureResult measureResult,
                                           IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
    {
        // Reads the inherited MeasureResult rather than the parameter, which works because the
        // base constructor has already run; the generic argument selects the result type this view
        // formats.
        continuitySocketResult = MeasureResult.GetResult<ContinuitySocketResult>();
        Name = continuitySocketResult.Name;
        // The ! only silences the nullable warning; a null Settings would be stored and throw
        // NullReferenceException on the first setting property read.
        settings = continuitySocketResult.Settings!;
    }

    protected override IEnumerable<ResultItem> Results
    {
        get
        {
            // List order is the order the rows are returned, from applied voltage to elapsed time;
            // a new list is built on each get, so every value is reformatted each time.
            return new List<ResultItem>
            {
                GetAppliedVoltage(),
                GetResistance(),
                GetCurrent(),
                GetMaxResistanceInOhm(),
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
            // Five rows always; a timer-stopped test gets a sixth, the duration, appended below,
            // while any other criterion yields five.
            List<KeyValuePair<string, string>> result = new()
            {
                new KeyValuePair<string, string>(NominalCurrentTitle, NominalCurrent),
                new KeyValuePair<string, string>(HighResistanceTitle, HighResistance),
                new KeyValuePair<string, string>(LowResistanceTitle, LowResistance),
                new KeyValuePair<string, string>(CompensationResistanceTitle, CompensationResistance),
                new KeyValuePair<string, string>(StopCriterionTypeTitle, StopCriterionType)
            };

            // Fully qualified because inside this class the bare name StopCriterionType resolves
            // to the string property below, not to the enum.
            if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
            {
                result.Add(new KeyValuePair<string, string>(StopCriterionDurationTitle, StopCriterionDuration));
            }

            return result;
        }
    }

    private ResultItem GetResistance()
    {
        // nameof yields just the member name, "ResistanceInOhm", so the row is highlighted only
        // when the stored name is exactly that text.
        bool isHighLight = continuitySocketResult.HighlightedPropertyName == nameof(continuitySocketResult.ResistanceInOhm);
        string title = Resources.Resistance;
        // The ohm, ampere and hertz symbols are literals in this class, while volt symbols come
        // from Resources.
        string value = Humanize(continuitySocketResult.ResistanceInOhm, "Ω");

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetAppliedVoltage()
    {
        bool isHighLight = continuitySocketResult.HighlightedPropertyName == nameof(continuitySocketResult.AppliedVoltageInVolt);
        string title = Resources.AppliedVoltage;
        string value = Humanize(continuitySocketResult.AppliedVoltageInVolt, Resources.VoltSymbolUpperCase);

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetCurrent()
    {
        bool isHighLight = continuitySocketResult.HighlightedPropertyName == nameof(continuitySocketResult.CurrentInAmpere);
        string title = Resources.Current;
        string value = Humanize(continuitySocketResult.CurrentInAmpere, "A");

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetMaxResistanceInOhm()
    {
        bool isHighLight = continuitySocketResult.HighlightedPropertyName == nameof(continuitySocketResult.MaxResistanceInOhm);
        string title = Resources.MaximumResistance;
        string value = Humanize(continuitySocketResult.MaxResistanceInOhm, "Ω");

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetInputVoltage()
    {
        bool isHighLight = continuitySocketResult.HighlightedPropertyName == nameof(continuitySocketResult.InitialInputVoltageInVolt);
        string title = Resources.InputVoltage;
        string value = Humanize(continuitySocketResult.InitialInputVoltageInVolt, Resources.VoltSymbolUpperCase);

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetInputVoltageFrequenceInHertz()
    {
        bool isHighLight = continuitySocketResult.HighlightedPropertyName == nameof(continuitySocketResult.InitialInputVoltageFrequenceInHertz);
        string title = Resources.InputVoltageFrequency;
        string value = Humanize(continuitySocketResult.InitialInputVoltageFrequenceInHertz, "Hz");

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetElapsedTime()
    {
        bool isHighLight = continuitySocketResult.HighlightedPropertyName == nameof(continuitySocketResult.ElapsedTime);
        string title = Resources.ElapsedTime;
        // Called without a unit, so how the elapsed time is written is left entirely to Humanize.
        string value = Humanize(continuitySocketResult.ElapsedTime);

        return new ResultItem(title, value, isHighLight);
    }

    /// <summary>
    /// The title/value pairs below are expression-bodied, so each read queries Resources and
    /// reformats the settings value anew.
    /// </summary>
    public string HighResistanceTitle => Resources.HighLimitResistance;

    public string HighResistance => Humanize(settings.HighResistance, "Ω");

    public string LowResistanceTitle => Resources.LowLimitResistance;

    public string LowResistance => Humanize(settings.LowResistance, "Ω");

    public string NominalCurrentTitle => Resources.NominalCurrent;

    public string NominalCurrent => Humanize(settings.SelectedNominalCurrent);

    public string CompensationResistanceTitle => Resources.CompensationResistance;

    public string CompensationResistance => Humanize(settings.CompensationResistance, "Ω");

    public string StopCriterionTypeTitle => Resources.StopCriterion;

    public string StopCriterionType => Humanize(settings.StopCriterionType);

    public string StopCriterionDurationTitle => Resources.Duration;

    /// <summary>
    /// Readable at any time, even though Settings lists it only for the timer criterion.
    /// </summary>
    public string StopCriterionDuration => Humanize(settings.StopCriterionDuration);
}
