/*
 * Presents one stored line-impedance measurement as six result rows and a settings list whose
 * length varies. The constructor takes the typed result and the settings saved with it, and every
 * getter reads only these two fields and rebuilds its rows on each access. The Settings getter
 * calls the Add... helpers at fixed points, so entries come out grouped as selection, fuse data,
 * fault voltage, threshold, then lead compensation. The helpers read LimitSelection.Value only
 * after the getter has checked HasValue. Local switch overloads turn enum values into text and
 * throw NotImplementedException for any value they don't list.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;
using System;
using Domain.Models.SingleTests.SharedTypes;
using Common;

namespace Presentation.ViewModel.ViewModels
{
	public class LineImpedanceResultViewModel : SingleTestResultViewModel
	{
		private readonly LineImpedanceResult lineImpedanceResult;
		private readonly LineImpedance settings;

		public LineImpedanceResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
		{
			lineImpedanceResult = MeasureResult.GetResult<LineImpedanceResult>();
			Name = lineImpedanceResult.Name;
			settings = lineImpedanceResult.Settings;
		}

		protected override IEnumerable<ResultItem> Results
		{
			get
			{
				// Rows appear in this order. Each row is highlighted when the result's
				// HighlightedPropertyName equals the nameof of the property it shows, so at most
				// one row is highlighted.
				return new ResultItem[]
				{
					GetImpedanceInOhm(),
					GetShortCircuitCurrentInAmpere(),
					GetResistanceInOhm(),
					GetInductanceInHenry(),
					GetInputVoltage(),
					GetInputVoltageFrequence()
				};
			}
		}

		public override IEnumerable<KeyValuePair<string, string>> Settings
		{
			get
			{
				List<KeyValuePair<string, string>> ret = new()
				{
					GetLimitSelection()
				};
				// Both HasValue checks guard the helpers' reads of LimitSelection.Value. With no
				// selection there are three entries: Disabled, fault voltage and lead
				// compensation. Ik with default leads gives four, adding the current threshold
				// after fault voltage. Isc with user-defined leads gives nine: selection, four
				// fuse entries, fault voltage, lead compensation, L lead and N lead.
				if (settings.LimitSelection.HasValue)
					AddFuseSelectionSettings(ret);
				ret.Add(GetFaultVoltageLimit());
				if (settings.LimitSelection.HasValue)
					AddThresholdSettings(ret);
				ret.Add(GetLeadCompensationUsage());
				if (settings.LeadCompensationUsage == LeadCompensationUsage.UserDefined)
					AddLeadCompensationSettings(ret);
				return ret;
			}
		}

		private void AddFuseSelectionSettings(List<KeyValuePair<string, string>> settingItems)
		{
			// Fuse data is shown only for Isc; for Zi or Ik this call adds nothing.
			if (settings.LimitSelection.Value == LineImpedanceLimitSelection.Isc)
			{
				settingItems.Add(GetFuseSelectionDelay());
				settingItems.Add(GetFuseSelectionType());
				settingItems.Add(GetFuseSelectionNominalCurrent());
				settingItems.Add(GetFuseSelectionShortCircutCurrent());
			}
		}

		private void AddThresholdSettings(List<KeyValuePair<string, string>> settingItems)
		{
			// The two ifs test distinct values, so at most one threshold entry is added, and Isc
			// adds none.
			if (settings.LimitSelection.Value == LineImpedanceLimitSelection.Ik)
				settingItems.Add(GetIkThresholdInA());
			if (settings.LimitSelection.Value == LineImpedanceLimitSelection.Zi)
				settingItems.Add(GetZiThresholdInOhm());
		}

		private void AddLeadCompensationSettings(List<KeyValuePair<string, string>> settingItems)
		{
			settingItems.Add(GetL_LeadInOhm());
			settingItems.Add(GetN_LeadInOhm());
		}

		private ResultItem GetImpedanceInOhm()
		{
			string name = Resources.Impedance;
			string value = Humanize(lineImpedanceResult.ImpedanceInOhm, Resources.OhmSymbol);
			bool isHighlighted = lineImpedanceResult.HighlightedPropertyName == nameof(LineImpedanceResult.ImpedanceInOhm);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetShortCircuitCurrentInAmpere()
		{
			string name = Resources.ShortCircuitCurrent;
			string value = Humanize(lineImpedanceResult.ShortCircuitCurrentInAmpere, Resources.AmpereSymbolUpperCase);
			bool isHighlighted = lineImpedanceResult.HighlightedPropertyName == nameof(LineImpedanceResult.ShortCircuitCurrentInAmpere);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetResistanceInOhm()
		{
			string name = Resources.Resistance;
			string value = Humanize(lineImpedanceResult.ResistanceInOhm, Resources.OhmSymbol);
			bool isHighlighted = lineImpedanceResult.HighlightedPropertyName == nameof(LineImpedanceResult.ResistanceInOhm);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetInductanceInHenry()
		{
			string name = Resources.Inductance;
			string value = Humanize(lineImpedanceResult.InductanceInHenry, Resources.HenrySmbolUpperCase);
			bool isHighlighted = lineImpedanceResult.HighlightedPropertyName == nameof(LineImpedanceResult.InductanceInHenry);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetInputVoltage()
		{
			string name = Resources.InputVoltage;
			string value = Humanize(lineImpedanceResult.InitialInputVoltageInVolt, Resources.VoltSymbolUpperCase);
			bool isHighlighted = lineImpedanceResult.HighlightedPropertyName == nameof(LineImpedanceResult.InitialInputVoltageInVolt);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetInputVoltageFrequence()
		{
			string name = Resources.InputVoltageFrequency;
			string value = Humanize(lineImpedanceResult.InitialInputVoltageFrequenceInHertz, "Hz");
			bool isHighlighted = lineImpedanceResult.HighlightedPropertyName == nameof(LineImpedanceResult.InitialInputVoltageFrequenceInHertz);
			return new ResultItem(name, value, isHighlighted);
		}

		private KeyValuePair<string, string> GetLimitSelection()
		{
			return new(Resources.SelectionOfValidationCriterion, Humanize(settings.LimitSelection));
		}
		private KeyValuePair<string, string> GetFaultVoltageLimit()
		{
			// The base. prefix limits lookup to the base class's Humanize overloads, so none of
			// the private overloads declared here can be chosen for the fault voltage limit.
			return new(Resources.FaultVoltage, base.Humanize(settings.FaultVoltageLimit));
		}
		private KeyValuePair<string, string> GetIkThresholdInA()
		{
			return new(Resources.CurrentThreshold, Humanize(settings.IkThresholdInA, Resources.AmpereSymbolUpperCase));
		}
		private KeyValuePair<string, string> GetZiThresholdInOhm()
		{
			return new(Resources.ResistanceThreshold, Humanize(settings.ZiThresholdInOhm, Resources.OhmSymbol));
		}
		private KeyValuePair<string, string> GetFuseSelectionDelay()
		{
			// Reads FuseSelection.Value and puts its Delay in unchanged, without Humanize. This
			// getter and the other three fuse getters run only from the Isc branch of
			// AddFuseSelectionSettings.
			return new(Resources.FuseDelay, settings.FuseSelection.Value.Delay);
		}
		private KeyValuePair<string, string> GetFuseSelectionNominalCurrent()
		{
			return new(Resources.FuseNominalCurrent, settings.FuseSelection.Value.NominalCurrent);
		}
		private KeyValuePair<string, string> GetFuseSelectionShortCircutCurrent()
		{
			return new(Resources.ShortCircuitCurrent, settings.FuseSelection.Value.ShortCircutCurrent);
		}
		private KeyValuePair<string, string> GetFuseSelectionType()
		{
			return new(Resources.FuseType, settings.FuseSelection.Value.Type);
		}
		private KeyValuePair<string, string> GetLeadCompensationUsage()
		{
			return new(Resources.LeadCompensation, Humanize(settings.LeadCompensationUsage));
		}
		/// <summary>
		/// UserDefined shows the generic Other label, and its L and N lead resistances follow as
		/// separate entries. Any unlisted value makes the Settings getter throw.
		/// </summary>
		private string Humanize(LeadCompensationUsage leadCompensationUsage) => leadCompensationUsage switch
		{
			LeadCompensationUsage.Default => Resources.Default_LeadCompensation,
			LeadCompensationUsage.UserDefined => Resources.Other,
			_ => throw new NotImplementedException(),
		};
		private KeyValuePair<string, string> GetL_LeadInOhm()
		{
			return new(Resources.L_Lead, Humanize(settings.L_LeadInOhm, Resources.OhmSymbol));
		}
		private KeyValuePair<string, string> GetN_LeadInOhm()
		{
			return new(Resources.N_Lead, Humanize(settings.N_LeadInOhm, Resources.OhmSymbol));
		}
		private string Humanize(Maybe<LineImpedanceLimitSelection> limitSelection)
		{
			// An empty selection is shown as Disabled and never reaches the switch. For example,
			// no selection yields the Disabled label, while Isc yields the Isc label.
			return limitSelection.HasValue ? Humanize(limitSelection.Value) : Resources.Disabled;
		}
		private string Humanize(LineImpedanceLimitSelection limitSelection) => limitSelection switch
		{
			LineImpedanceLimitSelection.Zi => Resources.Zi,
			LineImpedanceLimitSelection.Ik => Resources.Ik,
			LineImpedanceLimitSelection.Isc => Resources.Isc,
			_ => throw new NotImplementedException(),
		};
	}
}
