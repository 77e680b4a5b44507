/*
 * Turns one stored leakage-substitution measurement into display rows for a result view. The
 * constructor pulls the typed result out of MeasureResult and keeps the settings embedded in it.
 * The Results and Settings getters then build fresh rows from those two fields on each read. Each
 * row pairs a localized label from Resources with a value formatted by the base class's Humanize
 * overloads.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels
{
	public class LeakageSubstitutionResultViewModel : SingleTestResultViewModel
	{
		private readonly LeakageSubstitutionResult leakageSubstitutionResult;
		private readonly LeakageSubstitution settings;

		public LeakageSubstitutionResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
		{
			// GetResult is called on the MeasureResult property only after base(...) has received
			// the measurement. Name and settings both come from this one result object, so the
			// settings shown are the ones saved with this measurement.
			leakageSubstitutionResult = MeasureResult.GetResult<LeakageSubstitutionResult>();
			Name = leakageSubstitutionResult.Name;
			settings = leakageSubstitutionResult.Settings;
		}

		protected override IEnumerable<ResultItem> Results
		{
			get
			{
				// A new array is built on each read, and the order here is the row order. Only the
				// current row is passed true as the third argument, which is the flag the other
				// result view models compute from HighlightedPropertyName.
				return new ResultItem[]
				{
					GetCurrentLeakage(),
					GetPower(),
					GetVoltageLineNeutral(),
					GetElapsedTime()
				};
			}
		}

		public override IEnumerable<KeyValuePair<string, string>> Settings
		{
			get
			{
				List<KeyValuePair<string, string>> ret = new()
				{
					GetLowLimitIntensity(),
					GetHighLimitIntensity(),
					GetStopCriterion()
				};
				// Duration only matters for a timer stop criterion, so the list has three entries
				// otherwise and four with a timer.
				if (settings.StopCriterionType == StopCriterionType.Timer)
				{
					ret.Add(GetDuration());
				}
				return ret;
			}
		}

		private ResultItem GetCurrentLeakage()
		{
			return new ResultItem(Resources.Current, Humanize(leakageSubstitutionResult.CurrentInAmpere, "A"), true);
		}
		private ResultItem GetPower()
		{
			return new ResultItem(Resources.Power, Humanize(leakageSubstitutionResult.PowerInWatt, "W"), false);
		}
		private ResultItem GetVoltageLineNeutral()
		{
			return new ResultItem(Resources.VoltageLineNeutral, Humanize(leakageSubstitutionResult.VoltageLineNeutralInVolt, Resources.VoltSymbolUpperCase), false);
		}
		private ResultItem GetElapsedTime()
		{
			return new ResultItem(Resources.ElapsedTime, Humanize(leakageSubstitutionResult.ElapsedTime), false);
		}

		private KeyValuePair<string, string> GetLowLimitIntensity()
		{
			string currentLeakageString = Humanize(settings.LowThresholdCurrent, Resources.AmpereSymbolUpperCase);
			return new KeyValuePair<string, string>(Resources.LowLimitIntensity, currentLeakageString);
		}
		private KeyValuePair<string, string> GetHighLimitIntensity()
		{
			string currentLeakageString = Humanize(settings.HighThresholdCurrent, Resources.AmpereSymbolUpperCase);
			return new KeyValuePair<string, string>(Resources.HighLimitIntensity, currentLeakageString);
		}
		private KeyValuePair<string, string> GetStopCriterion()
		{
			string stopCriterionTypeString = Humanize(settings.StopCriterionType);
			return new KeyValuePair<string, string>(Resources.StopCriterion, stopCriterionTypeString);
		}
		private KeyValuePair<string, string> GetDuration()
		{
			string stopCriterionTypeString = Humanize(settings.StopCriterionDuration);
			return new KeyValuePair<string, string>(Resources.Duration, stopCriterionTypeString);
		}
	}
}
