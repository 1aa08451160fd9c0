/*
 * Runs a three-turn joint ritual offer with a random non-enemy society, settled by the player's
 * approve, refuse or pray choice. CanWeStart fills the society, cult name and cell used by Begin
 * and the dialogs. Begin fixes the odds, the relationship and assimilation bonuses, the prayer
 * cost and the authority reward. _eventIgnored is true from Begin until OnApprove or OnRefuse, so
 * End reports a refusal only for an unanswered offer. Success raises the relationship and adds
 * assimilation or authority; failure lowers it and, with an assimilation task, removes half the
 * assimilation bonus.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Events
{
	public class JointRitual : BaseCultRelationEvent
	{
		private float _eventSuccessProbability;

		private float _relationshipBonus;

		private int _assimilationBonus;

		private string _iconId = "icon_offering";

		private string _calsatroId = "libyan_egyptian_ritual";

		private string _headerKey = "random_event_cultrelation_joint_ritual_header";

		private string _messageKey = "random_event_cultrelation_joint_ritual_text";

		private string _cancelKey = "random_event_cultrelation_joint_ritual_cancel";

		private string _successKey = "random_event_cultrelation_joint_ritual_success";

		private string _failureKey = "random_event_cultrelation_joint_ritual_failure";

		private string _society;

		private string _cultName;

		private bool _eventIgnored;

		private bool _endSilently;

		/// <summary>
		/// Starting amount only; Begin replaces it with a cost-scaled value before it is shown or
		/// paid.
		/// </summary>
		private Dictionary<string, float> _resourcesBonus = new Dictionary<string, float> { { "authority", 10f } };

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
			PrayCost = Mathf.CeilToInt(0.02f * (float)GC.GetMaxMaatCultCost());
			// The authority reward is 10% of the maximum Maat cult cost rounded up, five times the
			// 2% prayer rate: with a maximum of 250, praying costs 5 and success pays 25.
			_resourcesBonus["authority"] = Mathf.CeilToInt(0.1f * (float)GC.GetMaxMaatCultCost());
			_eventIgnored = true;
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
			// A society that vanished closes the event through End's refusal path before the turns
			// run out.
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
		/// otherwise a refusal notice is posted and OnRefuse runs, which clears _eventIgnored so
		/// later End calls return at once.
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
			bool num = AssimilationTaskActive();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(LM.Get(_messageKey, _cultName));
			stringBuilder.Append(LM.Get("random_event_cultrelation_gods_approve", GetColorByValue(_eventSuccessProbability), Mathf.RoundToInt(_eventSuccessProbability)));
			// The authority line is omitted while an assimilation task is active, as OnApprove
			// then grants assimilation instead.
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
			// Integer Random.Range yields 0 to 99, and success needs a roll no higher than the
			// probability, so 30 wins on 31 rolls in 100 and 100 always wins.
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
			// A missing society skips only the relationship change; assimilation or authority is
			// still applied.
			SocietyContext societyContext = (GC.Societies.ContainsKey(_society) ? GC.Societies[_society] : null);
			if (flag)
			{
				if (societyContext != null)
				{
					societyContext.PlayerRelationship().Level += _relationshipBonus;
				}
				if (assimilate)
				{
					AddAssimilation(_assimilationBonus);
					Duration = 0;
					return;
				}
				foreach (KeyValuePair<string, float> item in _resourcesBonus)
				{
					GC.ResourcesContext[item.Key].Count += item.Value;
				}
			}
			else
			{
				if (societyContext != null)
				{
					societyContext.PlayerRelationship().Level -= _relationshipBonus;
				}
				if (assimilate)
				{
					// With a bonus of 15 this subtracts 7: unary minus comes first and integer
					// division truncates toward zero.
					AddAssimilation(-_assimilationBonus / 2);
					Duration = 0;
					return;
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
				// Each prayer adds 10 points capped at 100 and is charged only when authority
				// suffices; the dialog text and button are refreshed either way.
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
