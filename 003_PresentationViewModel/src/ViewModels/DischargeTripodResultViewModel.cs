/*
 * Formats one stored discharge-tripod measurement for display. It has the same three measured rows
 * as the socket variant but only two setting rows. The constructor extracts the typed result and
 * its settings once. Results and Settings then rebuild their lists on every read. A measured row
 * is highlighted when HighlightedPropertyName equals the nameof of the property it shows.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;
using DischargeTripodModel = Domain.Models.SingleTests.DischargeTripod;

namespace Presentation.ViewModel.ViewModels;
public class DischargeTripodResultViewModel : SingleTestResultViewModel
{
    private readonly DischargeTripodResult dischargeTripodResult;
    private readonly DischargeTripodModel settings;

    public DischargeTripodResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
    {
        // Reads the inherited MeasureResult, already set by the base constructor, as a tripod
        // result.
        dischargeTripodResult = MeasureResult.GetResult<DischargeTripodResult>();
        Name = dischargeTripodResult.Name;
        // The ! only hides the nullable warning; a null Settings would throw when Settings is
        // read.
        settings = dischargeTripodResult.Settings!;
    }

    protected override IEnumerable<ResultItem> Results
    {
        get
        {
            // Discharge time, line-neutral voltage, then peak voltage, rebuilt on every get.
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
            // The voltage limit comes before the maximum time, the reverse of the socket view, and
            // there is no measurement-type or duration row.
            return new List<KeyValuePair<string, string>>
            {
                GetDischargeVoltageLimit(),
                GetMaximumDischargeTime(),
            };
        }
    }

    private ResultItem GetDischargeDuration()
    {
        bool isHighLight = dischargeTripodResult.HighlightedPropertyName == nameof(dischargeTripodResult.DischargeDuration);
        string title = Resources.DischargeTime;
        string value = Humanize(dischargeTripodResult.DischargeDuration);

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetPeakVoltage()
    {
        bool isHighLight = dischargeTripodResult.HighlightedPropertyName == nameof(dischargeTripodResult.PeakVoltageInVolt);
        string title = Resources.PeakVoltage;
        string value = Humanize(dischargeTripodResult.PeakVoltageInVolt, Resources.VoltSymbolUpperCase);

        return new ResultItem(title, value, isHighLight);
    }

    private ResultItem GetVoltageLineNeutral()
    {
        bool isHighLight = dischargeTripodResult.HighlightedPropertyName == nameof(dischargeTripodResult.VoltageBetweenLineAndNeutralInVolt);
        string title = Resources.VoltageLineNeutral;
        string value = Humanize(dischargeTripodResult.VoltageBetweenLineAndNeutralInVolt, Resources.VoltSymbolUpperCase);

        return new ResultItem(title, value, isHighLight);
    }

    private KeyValuePair<string, string> GetMaximumDischargeTime()
    {
        return new KeyValuePair<string, string>(Resources.MaximumDischargeTime, Humanize(settings.MaximumDischargeTime));
    }

    private KeyValuePair<string, string> GetDischargeVoltageLimit()
    {
        // Passed without a unit, so Humanize alone decides how the limit is written.
        return new KeyValuePair<string, string>(Resources.DischargeVoltageLimit, Humanize(settings.DischargeVoltage));
    }
}
