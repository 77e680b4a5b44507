/*
 * Presents one stored phase-rotation measurement as five result rows: the rotation, three voltages
 * and a frequency. Each row is highlighted when the result's HighlightedPropertyName names its
 * property. The constructor pulls the typed result from MeasureResult, and unlike the other result
 * view models it keeps no settings, so Settings returns an empty array.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;
using System;

namespace Presentation.ViewModel.ViewModels
{
	public class PhaseRotationResultViewModel : SingleTestResultViewModel
	{
		private readonly PhaseRotationResult phaseRotationResult;

		public PhaseRotationResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
		{
			phaseRotationResult = MeasureResult.GetResult<PhaseRotationResult>();
			Name = phaseRotationResult.Name;
		}

		protected override IEnumerable<ResultItem> Results
		{
			get
			{
				return new ResultItem[]
				{
					GetPhaseRotation(),
					GetU12(),
					GetU23(),
					GetU31(),
					GetFrequency()
				};
			}
		}

		public override IEnumerable<KeyValuePair<string, string>> Settings
		{
			get
			{
				// Array.Empty returns a shared zero-length array, so callers get no settings rows
				// and nothing is allocated per read.
				return Array.Empty<KeyValuePair<string, string>>();
			}
		}

		private ResultItem GetPhaseRotation()
		{
			string name = Resources.Rotation;
			// PhaseRotation may be empty, in which case the row shows the UndefinedResult label;
			// otherwise the stored text is used as it is.
			string value = phaseRotationResult.PhaseRotation.HasValue ? phaseRotationResult.PhaseRotation.Value : Resources.UndefinedResult;
			// Matching against nameof sets the flag only on the row whose property name equals
			// HighlightedPropertyName, so at most one of the five rows can match.
			bool isHighlighted = phaseRotationResult.HighlightedPropertyName == nameof(PhaseRotationResult.PhaseRotation);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetU12()
		{
			string name = Resources.U12;
			string value = Humanize(phaseRotationResult.U12InVolt, Resources.VoltSymbolUpperCase);
			bool isHighlighted = phaseRotationResult.HighlightedPropertyName == nameof(PhaseRotationResult.U12InVolt);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetU23()
		{
			string name = Resources.U23;
			string value = Humanize(phaseRotationResult.U23InVolt, Resources.VoltSymbolUpperCase);
			bool isHighlighted = phaseRotationResult.HighlightedPropertyName == nameof(PhaseRotationResult.U23InVolt);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetU31()
		{
			string name = Resources.U31;
			string value = Humanize(phaseRotationResult.U31InVolt, Resources.VoltSymbolUpperCase);
			bool isHighlighted = phaseRotationResult.HighlightedPropertyName == nameof(PhaseRotationResult.U31InVolt);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetFrequency()
		{
			string name = Resources.Frequency;
			string value = Humanize(phaseRotationResult.FrequencyInHertz, Resources.HertzSymbolUpperCase);
			bool isHighlighted = phaseRotationResult.HighlightedPropertyName == nameof(PhaseRotationResult.FrequencyInHertz);
			return new ResultItem(name, value, isHighlighted);
		}
	}
}
