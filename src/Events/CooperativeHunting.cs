/*
 * Runs a three-turn cooperative hunt offer with a random non-enemy society. CanWeStart chooses the
 * society and its cell. Begin fixes the odds, bonuses and prayer cost and opens the dialog, where
 * the player approves, refuses or prays. _eventIgnored is set in Begin and cleared by OnApprove or
 * OnRefuse, so End reports a refusal only when no answer came. Success raises the relationship and
 * adds assimilation or food and production; failure lowers it and, with an assimilation task,
 * removes half the assimilation bonus.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Events
{
	public class CooperativeHunting : BaseCultRelationEvent
	{
		private float _eventSuccessProbability;

		private float _relationshipBonus;

		private int _assimilationBonus;

		private string _iconId = "icon_bow";

		private string _calsatroId = "libyan_egyptian_hunt";

		private string _headerKey = "random_event_cultrelation_coop_hunting_header";

		private string _messageKey = "random_event_cultrelation_coop_hunting_text";

		private string _cancelKey = "random_event_cultrelation_coop_hunting_cancel";

		private string _successKey = "random_event_cultrelation_coop_hunting_success";

		private string _failureKey = "random_event_cultrelation_coop_hunting_failure";

		private string _society;

		private string _cultName;

		private bool _eventIgnored;

		private bool _endSilently;

		private Dictionary<string, float> _resourcesBonus = new Dictionary<string, float>
		{
			{ "food", 5f },
			{ "production", 5f }
		};

		public override bool Good()
		{
			return true;
		}

		/// <summary>
		/// Fills _society, _cultName and _societyCell as a side effect, so Begin and the dialogs
		/// rely on this having returned true first. Societies in a culture union, or whose cell is
		/// missing or carries the wander task, are rejected.
		/// </summary>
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

		public override void Begin()
		{
			Duration = 3;
			// Prayer costs 2% of the maximum Maat cult cost, rounded up: a maximum of 250 gives 5.
			PrayCost = Mathf.CeilToInt(0.02f * (float)GC.GetMaxMaatCultCost());
			// Both rewards are 10% of the worker food cost, rounded up: a cost of 12 gives 1.2, so
			// 2 food and 2 production.
			_resourcesBonus["food"] = Mathf.CeilToInt(0.1f * (float)GC.WorkerFoodCost);
			_resourcesBonus["production"] = Mathf.CeilToInt(0.1f * (float)GC.WorkerFoodCost);
			// Stays true until the player answers, so End can tell an unanswered event from a
			// settled one.
			_eventIgnored = true;
			_eventSuccessProbability = GetEventSuccessProbability();
			_relationshipBonus = GetRelationshipBonus();
			_assimilationBonus = GetAssimilationBonus();
			UI.AddEffect(this, _iconId, "menu_green", "ShowStartDialog", LM.Get(_headerKey), null);
			PlaySoundInQueue(EventSoundType.Popup, forceStart: true);
			ShowStartDialog();
		}

		public override void Step()
		{
			Duration--;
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
		/// Does nothing once the player has answered. A silent stop only hides the dialog;
		/// otherwise a refusal notice is posted and OnRefuse runs, which clears _eventIgnored so a
		/// repeated End returns at once.
		/// </summary>
		public override void End()
		{
			if (!_eventIgnored)
			{
				return;
			}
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

		private StringBuilder GetMessage()
		{
			// The resource line is shown only without an active assimilation task, matching
			// OnApprove, which pays resources only in that case.
			bool num = AssimilationTaskActive();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(_messageKey, _cultName));
			stringBuilder.Append(LM.Get("random_event_cultrelation_gods_approve", GetColorByValue(_eventSuccessProbability), Mathf.RoundToInt(_eventSuccessProbability)));
			stringBuilder.Append(LM.Get("random_event_cultrelation_if_succeed", GetRelationBonusString(_relationshipBonus), GetAssimilationBonusString(positive: true, _assimilationBonus), (!num) ? GetResourceBonusString(_resourcesBonus) : string.Empty));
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
			// Integer Random.Range returns 0 to 99, and success needs a roll no higher than the
			// probability: 50 wins on rolls 0 to 50, which is 51 of 100, and 100 or more always
			// wins.
			bool flag = _eventSuccessProbability >= (float)UnityEngine.Random.Range(0, 100);
			string header = (flag ? "random_event_cultrelation_result_succed_header" : "random_event_cultrelation_result_failed_header");
			header = LM.Get(header) + " " + LM.Get(_headerKey);
			string key = (flag ? _successKey : _failureKey);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(key, _cultName));
			bool assimilate = AssimilationTaskActive();
			if (flag)
			{
				stringBuilder.Append(LM.Get("random_event_cultrelation_succeed", GetRelationBonusString(_relationshipBonus), GetAssimilationBonusString(positive: true, _assimilationBonus), assimilate ? string.Empty : GetResourceBonusString(_resourcesBonus)));
			}
			else
			{
				stringBuilder.Append(LM.Get("random_event_cultrelation_failed", GetRelationBonusString(_relationshipBonus), GetAssimilationBonusString(positive: false, _assimilationBonus / 2)));
			}
			PlaySoundInQueue(flag ? EventSoundType.Positive : EventSoundType.Negative, forceStart: true);
			ShowResultDialog(header, stringBuilder.ToString(), _calsatroId, _cultName, _societyCell);
			SocietyContext society = GC.FindSociety(_society);
			// If the society is gone, the result dialog already shown stands, but no relationship,
			// assimilation or resource change is applied.
			if (society == null)
			{
				Duration = 0;
				return;
			}
			if (flag)
			{
				society.PlayerRelationship().Level += _relationshipBonus;
				if (AssimilationTaskActive())
				{
					AddAssimilation(_assimilationBonus);
				}
				else
				{
					foreach (KeyValuePair<string, float> item in _resourcesBonus)
					{
						GC.ResourcesContext[item.Key].Count += item.Value;
					}
				}
			}
			else
			{
				society.PlayerRelationship().Level -= _relationshipBonus;
				if (AssimilationTaskActive())
				{
					// Unary minus binds first, so a bonus of 15 gives -15 / 2 = -7, truncated
					// toward zero.
					AddAssimilation(-_assimilationBonus / 2);
				}
			}
			Duration = 0;
		}

		public void OnRefuse()
		{
			_eventIgnored = false;
			PlaySoundInQueue(EventSoundType.Negative, forceStart: true);
			string header = LM.Get("random_event_cultrelation_result_refuse_header") + " " + LM.Get(_headerKey);
			string text = LM.Get(_cancelKey, _cultName);
			ShowResultDialog(header, text, _calsatroId, _cultName, _societyCell);
			Duration = 0;
		}

		public void OnPray()
		{
			if (IsAuthorityEnough())
			{
				// Each prayer adds 10 points capped at 100 and charges PrayCost authority; without
				// enough authority only the text and button are refreshed.
				_eventSuccessProbability = Mathf.Min(_eventSuccessProbability + 10f, 100f);
				GC.ResourcesContext["authority"].Count -= PrayCost;
			}
			UpdateDialogText(GetMessage());
			DisablePrayButton(!IsPrayAvailable());
		}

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
