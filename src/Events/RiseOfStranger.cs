/*
 * Grants a one-turn gain from a random society, picked by PickRandomSociety rather than the
 * non-enemy picker the offer events use. Begin shows a notice and immediately adds 20 to that
 * relationship and 20 assimilation. There is no player choice and no assimilation-task check.
 */
using System;
using System.Text;
using UnityEngine;

namespace Events
{
	public class RiseOfStranger : BaseCultRelationEvent
	{
		private string _iconId = "icon_egyptian_migrated";

		private string _calsatroId = "libyan_egyptian_outsider";

		private string _headerKey = "random_event_cultrelation_rise_of_stranger_header";

		private string _messageKey = "random_event_cultrelation_rise_of_stranger_text";

		private string _society;

		private string _cultName;

		private float _relationshipBonus = 20f;

		private int _assimilationBonus = 20;

		public override bool Good()
		{
			return true;
		}

		public override bool CanWeStart()
		{
			_society = PickRandomSociety();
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
			// A society removed since CanWeStart is logged as an error, and the event starts with
			// no Duration, notice or gain.
			if (!GC.Societies.ContainsKey(_society))
			{
				Debug.LogError("RiseOfStranger: missing society");
				return;
			}
			Duration = 1;
			PrayCost = Mathf.CeilToInt(0.02f * (float)GC.GetMaxMaatCultCost());
			UI.AddEffect(this, _iconId, "menu_green", "ShowDialog", LM.Get(_headerKey));
			PlaySoundInQueue(EventSoundType.Popup, forceStart: true);
			ShowDialog();
			GC.Societies[_society].PlayerRelationship().Level += _relationshipBonus;
			AddAssimilation(_assimilationBonus);
		}

		public void ShowDialog()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(_messageKey, _cultName));
			// The relationship gain is formatted with at most one decimal, so 20 reads "20"; the
			// third argument is left empty since no resource is granted.
			stringBuilder.Append(LM.Get("random_event_cultrelation_succeed", _relationshipBonus.ToString("0.#"), GetAssimilationBonusString(positive: true, _assimilationBonus), string.Empty));
			ShowSimpleDialog(LM.Get(_headerKey), stringBuilder, _calsatroId, _cultName, _societyCell);
		}
	}
}
