/*
 * Schedules culture windfalls. Begin draws nine rising trigger turns and a random period of 20 to
 * 40 turns for endless mode. Step fires TriggerPaleocontact on the next scheduled turn or, in
 * endless mode, whenever the turn is a multiple of the period. A trigger is skipped while Aliens
 * is running with its tribute unpaid.
 */
using System.Linq;
using UnityEngine;
using System.Text;

namespace Events
{
	public class Paleocontact : GameEvent
	{
		private const int PaleocontactCount = 9;
		private int[] _turnsToTrigger = new int[PaleocontactCount];
		private int _turnIndex;
		private int _endlessModePeriod;
		private int _lastBonusValue;

		public Paleocontact()
		{
		}

		public override void Begin()
		{
			var min = 31;

			var current = 0;
			for (var i = 0; i < PaleocontactCount; i++)
			{
				// Range(-7, 7) returns -7 to 6, so each gap is 24 to 37 turns; for example, gaps
				// of 30 and 25 give triggers on turns 30 and 55.
				current += min + Random.Range(-PaleocontactCount + 2, PaleocontactCount - 2);
				_turnsToTrigger[i] = current;
			}
			_turnsToTrigger = _turnsToTrigger.OrderBy(i => i).ToArray();

			_endlessModePeriod = Random.Range(20, 41);
		}

		public override void Step()
		{
			// The endless check comes first, so on a turn it fires, the scheduled index is not
			// advanced.
			if (Global.EndlessModeEnabled && GC.Turn % _endlessModePeriod == 0)
			{
				_endlessModePeriod = Random.Range(20, 41);
				TriggerPaleocontact();
			}
			else if (_turnIndex < _turnsToTrigger.Length && _turnsToTrigger[_turnIndex] == GC.Turn)
			{
				_turnIndex++;
				TriggerPaleocontact();
			}
		}

		private void TriggerPaleocontact()
		{
			var wars = GC.GetEvent<Aliens>();
			if (wars != null && wars.IsRun && !wars.IsTributePaid())
			{
				return;
			}

			// The grant grows with the turn: at turn 120 it adds 3000 culture.
			_lastBonusValue = GC.Turn * 25;
			GC.ResourcesContext["culture"].Count += _lastBonusValue;

			PlaySoundInQueue(EventSoundType.Positive, true);
			ShowDialog();
		}

		public override bool IsEnded()
		{
			return !GC.Events["Aliens"].IsRun;
		}
		
		public void ShowDialog()
		{
			var title = LM.Get("event_paleocontact_title");
			var desc = new StringBuilder();
			desc.Append(LM.Get("event_paleocontact_text"));
			desc.AppendLine();
			desc.Append(Global.GetIncomeOneTimeString(_lastBonusValue, "culture"));
			UI.CreateDialog(this, title, desc.ToString(), "alternative_instruments", "left");
			UI.AddCloseButton();
			UI.ShowDialog();
		}
	}
}
