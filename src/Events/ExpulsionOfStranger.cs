/*
 * Applies an immediate penalty from a friendly society. One explored cell whose society's
 * relationship is above 33 is picked at random, and Begin shows a one-turn notice while lowering
 * that relationship by 20 and assimilation by 10. No player choice is offered; the dialog only
 * reports the loss.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Events
{
	public class ExpulsionOfStranger : BaseCultRelationEvent
	{
		private string _iconId = "icon_egyptian_migrated";

		private string _calsatroId = "libyan_egyptian_outsider";

		private string _headerKey = "random_event_cultrelation_Expulsion_of_stranger_header";

		private string _messageKey = "random_event_cultrelation_Expulsion_of_stranger_text";

		private string _societyId;

		private string _cultName;

		private float _relationshipBonus = 20f;

		private int _assimilationBonus = 10;

		public override bool Good()
		{
			return false;
		}

		public override bool CanWeStart()
		{
			CellContext[] source = Enumerable.ToArray(Enumerable.Where(GameContext.Current.City.Cells.Values, (CellContext c) => c.HasSociety && c.IsExplored && c.SocietyContext.PlayerRelationship().Level > 33f));
			if (source.Length == 0)
			{
				return false;
			}
			// Integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
			// be chosen.
			_societyId = source[UnityEngine.Random.Range(0, source.Length)].SocietyId;
			if (string.IsNullOrEmpty(_societyId))
			{
				return false;
			}
			if (IsSocietyInCultureUnion(_societyId))
			{
				return false;
			}
			SocietyContext societyContext = GC.Societies[_societyId];
			_cultName = societyContext.CultOnlyName;
			_societyCell = PickSocietyCell(societyContext);
			if (_societyCell == null)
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
			SocietyContext societyContext = GC.FindSociety(_societyId);
			// A society gone since CanWeStart leaves the event without a Duration, notice or
			// penalty.
			if (societyContext == null)
			{
				return;
			}
			Duration = 1;
			PrayCost = Mathf.CeilToInt(0.02f * (float)GC.GetMaxMaatCultCost());
			UI.AddEffect(this, _iconId, "menu_red", "ShowDialog", LM.Get(_headerKey));
			PlaySoundInQueue(EventSoundType.Popup, forceStart: true);
			ShowDialog();
			societyContext.PlayerRelationship().Level -= _relationshipBonus;
			AddAssimilation(-_assimilationBonus);
		}

		public void ShowDialog()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(_messageKey, _cultName));
			// The relationship loss is formatted with at most one decimal: 20 shows as "20", 12.5
			// as "12.5".
			stringBuilder.Append(LM.Get("random_event_cultrelation_failed", _relationshipBonus.ToString("0.#"), GetAssimilationBonusString(positive: false, _assimilationBonus), string.Empty));
			ShowSimpleDialog(LM.Get(_headerKey), stringBuilder, _calsatroId, _cultName, _societyCell);
		}
	}
}
