/*
 * Presents one stored loop-impedance measurement as seven result rows and a settings list whose
 * length depends on the saved limit selection and lead compensation. The constructor pulls the
 * typed result and its embedded settings, and the Results and Settings getters rebuild their rows
 * from those two fields on every read. Settings calls the Add... helpers in a fixed order, and
 * each helper that reads LimitSelection.Value is reached only after a HasValue check. Local switch
 * overloads turn enum settings into labels and throw NotImplementedException for values they don't
 * list.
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
	public class LoopImpedanceResultViewModel : SingleTestResultViewModel
	{
		private readonly LoopImpedanceResult loopImpedanceResult;
		private readonly LoopImpedance settings;

		public LoopImpedanceResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
		{
			loopImpedanceResult = MeasureResult.GetResult<LoopImpedanceResult>();
			Name = loopImpedanceResult.Name;
			settings = loopImpedanceResult.Settings;
		}

		protected override IEnumerable<ResultItem> Results
		{
			get
			{
				// Rows appear in this order. Each row is flagged when HighlightedPropertyName
				// equals the nameof of the property it shows, so no more than one row is flagged,
				// and none if the name matches none of the seven.
				return new ResultItem[]
				{
					GetImpedanceInOhm(),
					GetShortCircuitCurrentInAmpere(),
					GetResistanceInOhm(),
					GetInductanceInHenry(),
					GetInputVoltage(),
					GetInputVoltageFrequence(),
					GetFaultVoltageInVolt()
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
				// Test current and fuse data share one HasValue guard and come before fault
				// voltage; the threshold follows under a second guard. Zs with default leads gives
				// five entries: selection, test current, fault voltage, Zs threshold and lead
				// compensation. Isc with user-defined leads gives ten: selection, four fuse
				// entries, fault voltage, lead compensation, and the L, N and PE leads. No
				// selection gives three.
				if (settings.LimitSelection.HasValue)
				{
					AddTestCurrentSettings(ret);
					AddFuseSelectionSettings(ret);
				}
				ret.Add(GetFaultVoltageLimit());
				if (settings.LimitSelection.HasValue)
					AddThresholdSettings(ret);
				ret.Add(GetLeadCompensationUsage());
				if (settings.LeadCompensationUsage == LeadCompensationUsage.UserDefined)
					AddLeadCompensationSettings(ret);
				return ret;
			}
		}

		private ResultItem GetImpedanceInOhm()
		{
			string name = Resources.Impedance;
			string value = Humanize(loopImpedanceResult.ImpedanceInOhm, Resources.OhmSymbol);
			bool isHighlighted = loopImpedanceResult.HighlightedPropertyName == nameof(LoopImpedanceResult.ImpedanceInOhm);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetShortCircuitCurrentInAmpere()
		{
			string name = Resources.ShortCircuitCurrent;
			string value = Humanize(loopImpedanceResult.ShortCircuitCurrentInAmpere, Resources.AmpereSymbolUpperCase);
			bool isHighlighted = loopImpedanceResult.HighlightedPropertyName == nameof(LoopImpedanceResult.ShortCircuitCurrentInAmpere);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetResistanceInOhm()
		{
			string name = Resources.Resistance;
			string value = Humanize(loopImpedanceResult.ResistanceInOhm, Resources.OhmSymbol);
			bool isHighlighted = loopImpedanceResult.HighlightedPropertyName == nameof(LoopImpedanceResult.ResistanceInOhm);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetInductanceInHenry()
		{
			string name = Resources.Inductance;
			string value = Humanize(loopImpedanceResult.InductanceInHenry, Resources.HenrySmbolUpperCase);
			bool isHighlighted = loopImpedanceResult.HighlightedPropertyName == nameof(LoopImpedanceResult.InductanceInHenry);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetInputVoltage()
		{
			string name = Resources.InputVoltage;
			string value = Humanize(loopImpedanceResult.InitialInputVoltageInVolt, Resources.VoltSymbolUpperCase);
			bool isHighlighted = loopImpedanceResult.HighlightedPropertyName == nameof(LoopImpedanceResult.InitialInputVoltageInVolt);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetInputVoltageFrequence()
		{
			string name = Resources.InputVoltageFrequency;
			string value = Humanize(loopImpedanceResult.InitialInputVoltageFrequenceInHertz, Resources.HertzSymbolUpperCase);
			bool isHighlighted = loopImpedanceResult.HighlightedPropertyName == nameof(LoopImpedanceResult.InitialInputVoltageFrequenceInHertz);
			return new ResultItem(name, value, isHighlighted);
		}
		private ResultItem GetFaultVoltageInVolt()
		{
			string name = Resources.FaultVoltage;
			string value = Humanize(loopImpedanceResult.FaultVoltageInVolt, Resources.VoltSymbolUpperCase);
			bool isHighlighted = loopImpedanceResult.HighlightedPropertyName == nameof(LoopImpedanceResult.FaultVoltageInVolt);
			return new ResultItem(name, value, isHighlighted);
		}

		private void AddTestCurrentSettings(List<KeyValuePair<string, string>> settingItems)
		{
			// Test current is listed only for Zs; Ik and Isc add nothing here.
			if (settings.LimitSelection.Value == LoopImpedanceLimitSelection.Zs)
				settingItems.Add(GetTestCurrent());
		}
		private void AddFuseSelectionSettings(List<KeyValuePair<string, string>> settingItems)
		{
			// Only Isc brings the four fuse entries, in the order delay, type, nominal current,
			// then short-circuit current.
			if (settings.LimitSelection.Value == LoopImpedanceLimitSelection.Isc)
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
			// adds none. The Zs threshold is labelled as a resistance threshold.
			if (settings.LimitSelection.Value == LoopImpedanceLimitSelection.Ik)
				settingItems.Add(GetIkThresholdInA());
			if (settings.LimitSelection.Value == LoopImpedanceLimitSelection.Zs)
				settingItems.Add(GetZsThresholdInOhm());
		}
		/// <summary>
		/// User-defined compensation adds three entries: the L, N and PE lead resistances, each
		/// shown in ohms.
		/// </summary>
		private void AddLeadCompensationSettings(List<KeyValuePair<string, string>> settingItems)
		{
			settingItems.Add(GetL_LeadInOhm());
			settingItems.Add(GetN_LeadInOhm());
			settingItems.Add(GetPE_LeadInOhm());
		}

		private KeyValuePair<string, string> GetTestCurrent()
		{
			return new(Resources.TestCurrent, Humanize(settings.TestCurrent));
		}
		/// <summary>
		/// Trip and NoTrip map to their labels. Any other value makes the Settings getter throw
		/// once the Zs branch reaches it.
		/// </summary>
		private string Humanize(TestCurrent testCurrent) => testCurrent switch
		{
			TestCurrent.Trip => Resources.Trip,
			TestCurrent.NoTrip => Resources.NoTrip,
			_ => throw new NotImplementedException(),
		};
		private KeyValuePair<string, string> GetLimitSelection()
		{
			return new(Resources.SelectionOfValidationCriterion, Humanize(settings.LimitSelection));
		}
		private KeyValuePair<string, string> GetFaultVoltageLimit()
		{
			// The base. prefix limits lookup to the base class's Humanize overloads, so the
			// private Humanize overloads here are never candidates for the fault voltage limit.
			return new(Resources.FaultVoltage, base.Humanize(settings.FaultVoltageLimit));
		}
		private KeyValuePair<string, string> GetIkThresholdInA()
		{
			return new(Resources.CurrentThreshold, Humanize(settings.IkThresholdInA, Resources.AmpereSymbolUpperCase));
		}
		private KeyValuePair<string, string> GetZsThresholdInOhm()
		{
			return new(Resources.ResistanceThreshold, Humanize(settings.ZsThresholdInOhm, Resources.OhmSymbol));
		}
		private KeyValuePair<string, string> GetFuseSelectionDelay()
		{
			// Uses FuseSelection.Value and puts its Delay in unchanged. This getter and the other
			// three fuse getters run only from the Isc branch of AddFuseSelectionSettings.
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
		private KeyValuePair<string, string> GetPE_LeadInOhm()
		{
			return new(Resources.PE_Lead, Humanize(settings.PE_LeadInOhm, Resources.OhmSymbol));
		}
		private string Humanize(Maybe<LoopImpedanceLimitSelection> limitSelection)
		{
			// No selection shows Disabled without touching the switch. With a value such as Ik,
			// the Ik label is returned.
			return limitSelection.HasValue ? Humanize(limitSelection.Value) : Resources.Disabled;
		}
		private string Humanize(LoopImpedanceLimitSelection limitSelection) => limitSelection switch
		{
			LoopImpedanceLimitSelection.Zs => Resources.Zs,
			LoopImpedanceLimitSelection.Ik => Resources.Ik,
			LoopImpedanceLimitSelection.Isc => Resources.Isc,
			_ => throw new NotImplementedException(),
		};
	}
}
