/*
 * Formats one stored discharge-socket measurement for display as three measured rows and four
 * setting rows. The constructor extracts the typed result and its settings. The getters then build
 * fresh lists on each read. Unlike the continuity and dielectric views, the setting rows come from
 * private helpers that return ready KeyValuePair entries, with titles taken straight from
 * Resources.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.SingleTests.SharedTypes;
using DischargeSocketModel = Domain.Models.SingleTests.DischargeSocket;
using DischargeSocketResult = Domain.Models.History.SingleTestResults.DischargeSocketResult;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels;

public class DischargeSocketResultViewModel : SingleTestResultViewModel
{
    /// <summary>
    /// Typed measurement read by the three result helpers.
    /// </summary>
    private readonly DischargeSocketResult dischargeSocketResult;
    /// <summary>
    /// Discharge parameters read by the four settings helpers.
    /// </summary>
    private readonly DischargeSocketModel settings;

    public DischargeSocketResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
    {
        // Uses the inherited MeasureResult, already set by the base constructor; the alias above
        // fixes which DischargeSocketResult type is requested.
        dischargeSocketResult = MeasureResult.GetResult<DischargeSocketResult>();
        Name = dischargeSocketResult.Name;
        // The ! silences only the warning; a null Settings would throw when Settings is first
        // read.
        settings = dischargeSocketResult.Settings!;
    }

    protected override IEnumerable<ResultItem> Results
    {
        get
        {
            // Discharge time, then line-neutral voltage, then peak voltage; this order is the
            // display order returned.
            return new List<ResultItem>
            {
                GetDischargeDuration(),
                GetVoltageLineNeutral(),
                GetPeakVoltage()
            };
        }
    }

    public override IEnumerable<KeyValuePair<string, string>> Settings
    {
        get
        {
            // The four helpers run in this order on every get, each rereading settings.
            return new List<KeyValuePair<string, string>>
            {
                GetVoltageMeasurement(),
                GetMaximumDischargeTime(),
                GetDischargeVoltageLimit(),
                GetDuration()
            };
        }
    }

    private ResultItem GetDischargeDuration()
    {
        // Highlighted only when the stored name is exactly "DischargeDuration".
        bool isHighLight = dischargeSocketResult.HighlightedPropertyName == nameof(dischargeSocketResult.DischargeDuration);
        string title = Resources.DischargeTime;
        string value = Humanize(dischargeSocketResult.DischargeDuration);

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetPeakVoltage()
    {
        bool isHighLight = dischargeSocketResult.HighlightedPropertyName == nameof(dischargeSocketResult.PeakVoltageInVolt);
        string title = Resources.PeakVoltage;
        string value = Humanize(dischargeSocketResult.PeakVoltageInVolt, Resources.VoltSymbolUpperCase);

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetVoltageLineNeutral()
    {
        bool isHighLight = dischargeSocketResult.HighlightedPropertyName == nameof(dischargeSocketResult.VoltageBetweenLineAndNeutralInVolt);
        string title = Resources.VoltageLineNeutral;
        string value = Humanize(dischargeSocketResult.VoltageBetweenLineAndNeutralInVolt, Resources.VoltSymbolUpperCase);

        return new ResultItem(title, value, isHighLight);
    }

    private KeyValuePair<string, string> GetVoltageMeasurement()
    {
        // The measurement type is handed to Humanize without a unit, so its wording comes from
        // that overload.
        return new KeyValuePair<string, string>(Resources.VoltageMeasurement, Humanize(settings.DischargeMeasureType));
    }

    private KeyValuePair<string, string> GetMaximumDischargeTime()
    {
        return new KeyValuePair<string, string>(Resources.MaximumDischargeTime, Humanize(settings.MaximumDischargeTime));
    }

    private KeyValuePair<string, string> GetDischargeVoltageLimit()
    {
        // The voltage limit is passed without a unit string, unlike the measured voltages in
        // Results.
        return new KeyValuePair<string, string>(Resources.DischargeVoltageLimit, Humanize(settings.DischargeVoltage));
    }

    private KeyValuePair<string, string> GetDuration()
    {
        return new KeyValuePair<string, string>(Resources.Duration, Humanize(settings.Duration));
    }
}
