/*
 * Grants a one-turn knowledge gift from a random non-enemy society. Begin shows the notice and at
 * once adds culture, and adds the assimilation bonus only when an assimilation task is active. No
 * player choice is involved.
 */
using System;
using System.Text;
using UnityEngine;

namespace Events
{
	public class NewKnowledge : BaseCultRelationEvent
	{
		private string _iconId = "icon_ankh";

		private string _calsatroId = "libyan_egyptian_knowledge";

		private string _headerKey = "random_event_cultrelation_new_knowledge_header";

		private string _messageKey = "random_event_cultrelation_new_knowledge_text";

		private string _society;

		private string _cultName;

		private int _assimilationBonus;

		public override bool Good()
		{
			return true;
		}

		public override bool CanWeStart()
		{
			_society = PickRandomNotEnemySociety();
			if (_society == null)
			{
				return false;
			}
			if (IsSocietyInCultureUnion(_society))
			{
				return false;
			}
			SocietyContext societyContext = GC.Societies[_society];
			_cultName = societyContext.CultOnlyName;
			_societyCell = PickSocietyCell(societyContext);
			if (_societyCell == null || _societyCell.HasTask("task_rule_wander_name"))
			{
				return false;
			}
			return true;
		}

		public override void Step()
		{
			Duration--;
		}

		public override void Begin()
		{
			Duration = 1;
			PrayCost = Mathf.CeilToInt(0.02f * (float)GC.GetMaxMaatCultCost());
			_assimilationBonus = GetAssimilationBonus();
			UI.AddEffect(this, _iconId, "menu_green", "ShowDialog", LM.Get(_headerKey));
			PlaySoundInQueue(EventSoundType.Popup, forceStart: true);
			ShowDialog();
			// Applied after ShowDialog, but Population is unchanged in between, so the amount paid
			// equals the amount shown.
			GC.ResourcesContext["culture"].Count += GetCultureBonus();
			if (AssimilationTaskActive())
			{
				AddAssimilation(_assimilationBonus);
			}
		}

		public void ShowDialog()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(_messageKey, _cultName));
			stringBuilder.Append(Global.GetIncomeOneTimeString(GetCultureBonus(), "culture"));
			if (AssimilationTaskActive())
			{
				// Shown under the same condition Begin uses to apply the bonus.
				stringBuilder.Append($"<color=green>{GetAssimilationBonusString(positive: true, _assimilationBonus)}</color>");
			}
			ShowSimpleDialog(LM.Get(_headerKey), stringBuilder, _calsatroId, _cultName, _societyCell);
		}

		/// <summary>
		/// Twice the population, never below 20: a population of 8 gives 20, one of 15 gives 30.
		/// Each call recomputes it from the current population.
		/// </summary>
		private int GetCultureBonus()
		{
			return Mathf.Max(GC.Population * 2, 20);
		}
	}
}
