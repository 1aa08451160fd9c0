/*
 * A permanent event (IsEnded is always false) that registers itself, under its ModelID, as a
 * source in the food, army, luxury and authority resources. Update sets food, army and luxury
 * consumption from population and army size. From turn 11 on, Step adds up per-resource income and
 * authority production into buffers. Every tenth turn, GetNextMaatConsumption turns those buffers
 * into a new authority (maat) consumption, and the buffers are reset. A notification follows when
 * the value rises.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;


namespace Events {

	public class Consumption : GameEvent {
		/// <summary>
		/// Running total of positive authority production since the last recalculation.
		/// </summary>
		private float maatProductionBuffer;

		/// <summary>
		/// Recalculation happens on turns divisible by this value. Accumulation starts at turn 11,
		/// so the first recalculation is on turn 20.
		/// </summary>
		public const int MaatConsumptionPeriod = 10;

		public static float CheatMaatConsumBonus;

		/// <summary>
		/// Keys must match maatConsumptionResources: the += in RecalculateMaatConsumption reads
		/// each key first and would throw for a missing one.
		/// </summary>
		private Dictionary<string, float> maatIncomeBuffer =
			new Dictionary<string, float> {
				{ "food", 0f },
				{ "production", 0f },
				{ "luxury", 0f },
				{ "authority", 0f }
			};

		private string[] maatConsumptionIgnoreSources = { "events", "prolog" };
		private string[] maatConsumptionResources = { "food", "production", "luxury", "authority" };
		/// <summary>
		/// Stays -1 until the first recalculation overwrites it with the then-current consumption.
		/// </summary>
		private float previousMaatConsumption = -1;

		/// <summary>
		/// These look up the sources that Begin registered under ModelID. They are null if Begin
		/// has not run, which Update checks.
		/// </summary>
		[JsonIgnore] private SourceContext PopulationConsumption => GC.ResourcesContext["food"].GetSourceById(ModelID);
		[JsonIgnore] private SourceContext ArmyFromOverpopulation => GC.ResourcesContext["army"].GetSourceById(ModelID);
		[JsonIgnore] private SourceContext LuxuryConsumption => GC.ResourcesContext["luxury"].GetSourceById(ModelID);
		[JsonIgnore] public SourceContext MaatConsumption => GC.ResourcesContext["authority"].GetSourceById(ModelID);


		#region GameEvent implementation

		public override void Begin()
		{
			// Consumption
			GC.ResourcesContext["food"].AddSource(new Source(ModelID, "workers"));
			GC.ResourcesContext["army"].AddSource(new Source(ModelID, "army"));
			GC.ResourcesContext["luxury"].AddSource(new Source(ModelID, "workers"));

			// Production
			GC.ResourcesContext["authority"].AddSource(new Source(ModelID, "ancestry"));
		}

		public override void Update()
		{
			SourceContext populationConsumption = PopulationConsumption;

			if (populationConsumption != null)
				populationConsumption.Consumption = GC.Population * Global.FoodPopulationConsumption;

			if (GC.ResourcesContext["army"].IsUnlocked)
			{
				SourceContext fromOverpopulation = ArmyFromOverpopulation;
				if (fromOverpopulation != null)
					fromOverpopulation.Consumption = MathUtility.UnsignedToFloor(GC.ArmyConsumptionDiscount * GC.EconomyArmyConsumption * GC.ResourcesContext["army"].Count / 25f, 10f);
			}

			if (GC.ResourcesContext["luxury"].IsUnlocked)
			{
				SourceContext luxuryConsumption = LuxuryConsumption;
				if (luxuryConsumption != null)
					luxuryConsumption.Consumption = GC.Population * Global.LuxuryPopulationConsumprion;
			}
		}

		// Consumption
		public override void Step()
		{
			RecalculateMaatConsumption();

			// Steam - Trading achievement
			SourceType tradeSource = SourceType.GetByID("trading");

			// The achievement is requested on every Step while trading luxury output is at least
			// 50.
			float tradeCaravans = GC.ResourcesContext["luxury"].GetProductivityForSource(tradeSource);

			if (tradeCaravans >= 50f)
				SteamWrapper.SetAchievement("STNDRT_TRADE");

		}

		private void RecalculateMaatConsumption()
		{
			int t = GC.Turn;

			// Turns 1 to 10 add nothing to the buffers and never recalculate.
			if (t < 11)
				return;

			// Source types "events" and "prolog" are left out of the income that drives maat
			// consumption.
			List<SourceType> sources = SourceType.GetAll(this.maatConsumptionIgnoreSources);

			foreach (string resource in this.maatConsumptionResources)
			{
				foreach (SourceType source in sources)
				{
					float production = GC.ResourcesContext[resource].GetProductivityForSource(source);
					// Only non-negative outputs are counted, so consuming sources do not lower the
					// income total.
					if (production < 0f)
						continue;

					this.maatIncomeBuffer[resource] += MathUtility.UnsignedToFloor(production, 10f);
				}
			}

			this.maatProductionBuffer += GC.ResourcesContext["authority"].PositiveProduction;

			if (t % MaatConsumptionPeriod != 0)
				return;

			float maatConsumption = GetNextMaatConsumption();
			// The old value is saved before it is overwritten, so the rise can be reported below.
			this.previousMaatConsumption = MaatConsumption.Consumption;
			MaatConsumption.Consumption = maatConsumption;

			foreach (string resource in this.maatConsumptionResources)
				this.maatIncomeBuffer[resource] = 0f;

			this.maatProductionBuffer = 0f;

			float maatDelta = maatConsumption - this.previousMaatConsumption;

			if (maatDelta > 0f)
				UI.AddNotification(this, "icon_maat", "menu_red", "ShowAncestralDutyDialog", LM.Get("event_ancestral_duty_maat_changed", maatDelta.ToString("0.#")));

			// The tutorial dialog opens only on the first rise from zero. It does not open on the
			// first recalculation, because previousMaatConsumption then holds the old value rather
			// than -1.
			if (GC.IsTutorialOn &&  Mathf.Approximately(this.previousMaatConsumption, 0) && maatDelta > 0)
				this.ShowAncestralDutyDialog();
		}

		public override bool IsEnded()
		{
			return false;
		}

		public void ShowAncestralDutyDialog()
		{
			GC.RunEvent("AncestralDuty");
		}

		#endregion

		public float GetMaatConsumption()
		{
			return this.MaatConsumption.Consumption;
		}

		public float GetNextMaatConsumption()
		{
			// The number of turns in the current period: on turn 20 it is 10, and on turn 23 it is
			// 3. Mid-period calls therefore average over the partial period.
			float period = GC.Turn % MaatConsumptionPeriod;

			if (period == 0)
				period = MaatConsumptionPeriod;

			// A weighted average of the buffered income per turn. Luxury counts double (0.3
			// against 0.15), then 1 and the cheat bonus are subtracted. For example, a food buffer
			// of 1000 over 10 turns contributes 100 * 0.15 = 15.
			float Ma = (
					this.maatIncomeBuffer["food"] / period * 0.15f +
					this.maatIncomeBuffer["production"] / period * 0.15f +
					this.maatIncomeBuffer["luxury"] / period * 0.3f +
					this.maatIncomeBuffer["authority"] / period * 0.15f
				)
				- 1f
				- CheatMaatConsumBonus;

			// Average authority production per turn, minus the AncestorsOblivion bonus.
			float Mp = this.maatProductionBuffer / period
				- ((AncestorsOblivion) GC.Events["AncestorsOblivion"]).GetBonus();

			// The thresholds are tested from highest to lowest, and the first match sets Ma to Mp
			// minus a margin. For example, with Mp = 100 in the top tier, gm = 20 + 80 * 0.005 =
			// 20.4, so Ma = floor(79.6) = 79.
			if (Mp - Mathf.Abs(Ma - this.MaatConsumption.Consumption) > 20f)
			{
				float gm = 20f + (Mp - 20f) * 0.005f;
				Ma = Mathf.Floor(Mp - gm);
			}
			else if (Mp - Mathf.Abs(Ma - this.MaatConsumption.Consumption) > 15f)
			{
				float gm = 15f + (Mp - 15f) * 0.01f;
				Ma = Mathf.Floor(Mp - gm);
			}
			else if (Mp - Mathf.Abs(Ma - this.MaatConsumption.Consumption) > 10f)
			{
				float gm = 10f + (Mp - 10f) * 0.02f;
				Ma = Mathf.Floor(Mp - gm);
			}
			else if (Mp - Mathf.Abs(Ma - this.MaatConsumption.Consumption) > 5f)
			{
				float gm = 5f + (Mp - 5f) * 0.05f;
				Ma = Mathf.Floor(Mp - gm);
			}

			if (Global.EndlessModeEnabled)
			{
				// Endless mode keeps 40 percent and caps the result at twice the current
				// consumption.
				Ma *= 0.4f;
				Ma = Mathf.Min(Ma, MaatConsumption.Consumption * 2);
			}

			// If the new value is not above the current one, or FirstIntermediatePeriod is
			// running, the result becomes floor(current + 1). That is always above the current
			// value.
			if (this.MaatConsumption.Consumption > Ma ||
				Mathf.Approximately(Ma, this.MaatConsumption.Consumption) ||
				GC.Events["FirstIntermediatePeriod"].IsRun)
			{
				Ma = this.MaatConsumption.Consumption + 1;
			}

			Ma = Mathf.Floor(Ma);

			return Ma;
		}
	}
}
