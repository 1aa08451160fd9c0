/*
 * Runs a three-turn marriage offer with a random non-enemy society that the player can approve,
 * refuse or pray over. CanWeStart fills the society, cult name and cell that Begin and both
 * dialogs reuse, and Begin fixes the odds, bonuses and prayer cost. _eventIgnored stays true until
 * OnApprove or OnRefuse, so End reports a refusal only for an unanswered offer. Success raises the
 * relationship and adds assimilation or one worker to the population; failure lowers it and, with
 * an assimilation task, removes half the bonus. Each way out deletes the UI effect.
 */
using System;
using System.Text;
using UnityEngine;

namespace Events
{
	public class IntertribalMarriage : BaseCultRelationEvent
	{
		private float _eventSuccessProbability;

		private float _relationshipBonus;

		private int _assimilationBonus;

		private string _iconId = "icon_egyptian_woman";

		private string _calsatroId = "libyan_egyptian_wedding";

		private string _headerKey = "random_event_cultrelation_intertribal_marriage_header";

		private string _messageKey = "random_event_cultrelation_intertribal_marriage_text";

		private string _cancelKey = "random_event_cultrelation_intertribal_marriage_cancel";

		private string _successKey = "random_event_cultrelation_intertribal_marriage_success";

		private string _failureKey = "random_event_cultrelation_intertribal_marriage_failure";

		private string _society;

		private string _cultName;

		private bool _eventIgnored;

		private bool _endSilently;

		/// <summary>
		/// Added to GC.Population on success only when no assimilation task is active.
		/// </summary>
		private int _workerBonus = 1;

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
			// A missing cell or one carrying the wander task rules the society out.
			if (_societyCell == null || _societyCell.HasTask("task_rule_wander_name"))
			{
				return false;
			}
			return true;
		}

		public override void Begin()
		{
			Duration = 3;
			_eventIgnored = true;
			// Prayer cost is 2% of the maximum Maat cult cost rounded up: a maximum of 250 gives
			// 5.
			PrayCost = Mathf.CeilToInt(0.02f * (float)GC.GetMaxMaatCultCost());
			_eventSuccessProbability = GetEventSuccessProbability();
			_relationshipBonus = GetRelationshipBonus();
			_assimilationBonus = GetAssimilationBonus();
			UI.AddEffect(this, _iconId, "menu_green", "ShowStartDialog", LM.Get(_headerKey));
			PlaySoundInQueue(EventSoundType.Popup, forceStart: true);
			ShowStartDialog();
		}

		public override void Step()
		{
			Duration--;
			// A vanished society closes the event through End's refusal path instead of waiting
			// out the turns.
			if (!GC.Societies.ContainsKey(_society))
			{
				_eventIgnored = true;
				End();
			}
		}

		public override void Update()
		{
			if (IsEventShouldBeStopped(_society))
			{
				_eventIgnored = true;
				_endSilently = true;
				End();
			}
		}

		/// <summary>
		/// A silent stop from Update only removes the effect and dialog; otherwise a refusal notice
		/// is posted and OnRefuse runs, clearing _eventIgnored so a repeated End does nothing.
		/// </summary>
		public override void End()
		{
			if (_eventIgnored)
			{
				UI.DeleteEffect(this);
				if (UI.IsShowedLayoutShown(this))
				{
					UI.HideDialog();
				}
				if (!_endSilently)
				{
					string header = LM.Get("random_event_cultrelation_result_refuse_header") + " " + LM.Get(_headerKey);
					UI.AddNotification(this, _iconId, "menu_red", string.Empty, header);
					OnRefuse();
				}
			}
		}

		private StringBuilder GetMessage()
		{
			bool num = AssimilationTaskActive();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(_messageKey, _cultName));
			stringBuilder.Append(LM.Get("random_event_cultrelation_gods_approve", GetColorByValue(_eventSuccessProbability), Mathf.RoundToInt(_eventSuccessProbability)));
			// The worker line is left out while an assimilation task is active, matching
			// OnApprove, where assimilation replaces the worker.
			stringBuilder.Append(LM.Get("random_event_cultrelation_if_succeed", GetRelationBonusString(_relationshipBonus), GetAssimilationBonusString(positive: true, _assimilationBonus), (!num) ? LM.Get("random_event_cultrelation_intertribal_marriage_workers", _workerBonus) : string.Empty));
			stringBuilder.Append(LM.Get("random_event_cultrelation_if_failed", GetRelationBonusString(_relationshipBonus), GetAssimilationBonusString(positive: false, _assimilationBonus / 2)));
			return stringBuilder;
		}

		public void ShowStartDialog()
		{
			ShowStartDialog(LocalizationManager.Get(_headerKey), GetMessage(), _calsatroId, _cultName, _societyCell, OnApprove, OnRefuse, OnPray);
			DisablePrayButton(!IsPrayAvailable());
		}

		public void OnApprove()
		{
			_eventIgnored = false;
			// Integer Random.Range gives 0 to 99, and success needs a roll no higher than the
			// probability: 70 succeeds on 71 of 100 rolls, and 100 always succeeds.
			bool flag = _eventSuccessProbability >= (float)UnityEngine.Random.Range(0, 100);
			string header = (flag ? "random_event_cultrelation_result_succed_header" : "random_event_cultrelation_result_failed_header");
			header = LM.Get(header) + " " + LM.Get(_headerKey);
			string key = (flag ? _successKey : _failureKey);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(key, _cultName));
			bool flag2 = AssimilationTaskActive();
			if (flag)
			{
				stringBuilder.Append(LM.Get("random_event_cultrelation_succeed", GetRelationBonusString(_relationshipBonus), GetAssimilationBonusString(positive: true, _assimilationBonus), flag2 ? string.Empty : LM.Get("random_event_cultrelation_intertribal_marriage_workers", _workerBonus)));
			}
			else
			{
				stringBuilder.Append(LM.Get("random_event_cultrelation_failed", GetRelationBonusString(_relationshipBonus), GetAssimilationBonusString(positive: false, _assimilationBonus / 2)));
			}
			PlaySoundInQueue(flag ? EventSoundType.Positive : EventSoundType.Negative, forceStart: true);
			ShowResultDialog(header, stringBuilder.ToString(), _calsatroId, _cultName, _societyCell);
			// A missing society only skips the relationship change; assimilation or the worker is
			// still applied.
			SocietyContext societyContext = GC.FindSociety(_society);
			if (flag)
			{
				if (societyContext != null)
				{
					societyContext.PlayerRelationship().Level += _relationshipBonus;
				}
				if (flag2)
				{
					AddAssimilation(_assimilationBonus);
				}
				else
				{
					GC.Population += _workerBonus;
				}
			}
			else
			{
				if (societyContext != null)
				{
					societyContext.PlayerRelationship().Level -= _relationshipBonus;
				}
				if (flag2)
				{
					// Unary minus is applied before the division, so a bonus of 15 gives -7,
					// truncated toward zero.
					AddAssimilation(-_assimilationBonus / 2);
				}
			}
			UI.DeleteEffect(this);
			Duration = 0;
		}

		public void OnRefuse()
		{
			_eventIgnored = false;
			PlaySoundInQueue(EventSoundType.Negative, forceStart: true);
			string header = LM.Get("random_event_cultrelation_result_refuse_header") + " " + LM.Get(_headerKey);
			string text = LM.Get(_cancelKey, _cultName);
			ShowResultDialog(header, text, _calsatroId, _cultName, _societyCell);
			UI.DeleteEffect(this);
			Duration = 0;
		}

		public void OnPray()
		{
			if (IsAuthorityEnough())
			{
				// Each prayer adds 10 points capped at 100: 95 becomes 100, after which
				// IsPrayAvailable disables the button.
				_eventSuccessProbability = Mathf.Min(_eventSuccessProbability + 10f, 100f);
				GC.ResourcesContext["authority"].Count -= PrayCost;
			}
			UpdateDialogText(GetMessage());
			DisablePrayButton(!IsPrayAvailable());
		}

		/// <summary>
		/// Prayer is offered only with enough authority and odds still below 100.
		/// </summary>
		private bool IsPrayAvailable()
		{
			if (IsAuthorityEnough())
			{
				return _eventSuccessProbability < 100f;
			}
			return false;
		}
	}
}
