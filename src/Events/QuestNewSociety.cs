/*
 * Opens the game with a quest to reach population 5. Begin picks the fresco, icon and text keys
 * from the selected resettlement and land bonuses, shows the dialog and queues the first tutorial.
 * The quest ends when population reaches the target. End pays 10 food and 10 production, grants
 * QUEST_1 if no worker was created, and chains to QuestAssimilation.
 */
using System;
using System.Collections.Generic;

namespace Events
{
	public class QuestNewSociety : GameEvent
	{
		private string _frescoId;

		private string _iconId;

		private string _textReason;

		private string _textStart;

		private int _targetPopulation = 5;

		private int _gameTarget = 100;

		private int _rewardBonus = 10;

		public QuestNewSociety()
		{
		}

		public override void Begin()
		{
			// The resettlement and land bonuses are checked independently, so if more than one is
			// selected the later check wins. If none is selected, the field stays unset.
			if (GC.Bonuses["start_resettlement_organized"].Selected)
			{
				_frescoId = "colonization_good";
				_iconId = "icon_egyptian_stand";
				_textReason = "quest_new_society_settlement_organized";
			}
			if (GC.Bonuses["start_resettlement_involuntary"].Selected)
			{
				_frescoId = "colonization_by_water";
				_iconId = "icon_egyptian_migrated";
				_textReason = "quest_new_society_settlement_involuntary";
			}
			if (GC.Bonuses["start_resettlement_surviving"].Selected)
			{
				_frescoId = "refugees";
				_iconId = "icon_egyptian_survived";
				_textReason = "quest_new_society_settlement_surviving";
			}
			if (GC.Bonuses["start_land_paradise"].Selected)
			{
				_textStart = "quest_new_society_start_paradise";
			}
			if (GC.Bonuses["start_land_order"].Selected)
			{
				_textStart = "quest_new_society_start_order";
			}
			if (GC.Bonuses["start_land_hell"].Selected)
			{
				_textStart = "quest_new_society_start_hell";
			}
			UI.AddEffect(this, _iconId, "menu_gold", "ShowDialog", LM.Get("quest_new_society_title"));
			// The effect icon is shown without a tooltip.
			UI.HideTooltipForEffect(this);
			PlaySoundInQueue(EventSoundType.Popup);
			ShowDialog();
			// Queued so the tutorial starts after the dialog is shown.
			UI.ExecuteInQueue("RunTutorial");
		}

		public void RunTutorial()
		{
			GC.RunEvent("Tutorial1PlaceWorker");
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("quest_new_society_title"), LM.Get("quest_new_society_text", LM.Get(_textReason), LM.Get(_textStart), _targetPopulation, _rewardBonus), _frescoId);
			// The long-term target screen is offered only in the full campaign.
			if (Global.GameParamSelected("company_full"))
			{
				UI.AddButton(LM.Get("quest_new_society_button_target_text"), LM.Get("quest_new_society_button_target_tooltip"), "ShowTarget");
			}
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void ShowTarget()
		{
			UI.CreateDialog(this, LM.Get("quest_new_society_target_title"), LM.Get("quest_new_society_target_text", _gameTarget), _frescoId);
			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public override bool IsEnded()
		{
			return GC.Population >= _targetPopulation;
		}

		public override void End()
		{
			// The achievement requires that no worker was created before the target was reached.
			if (!Global.GlobalsEvent.WorkerCreated)
			{
				RewardAchieve("QUEST_1");
			}
			GC.ResourcesContext["food"].Count += _rewardBonus;
			GC.ResourcesContext["production"].Count += _rewardBonus;
			PlaySoundInQueue(EventSoundType.Positive);
			UI.ShowDialog(LM.Get("quest_new_society_completed_title"), LM.Get("quest_new_society_completed_text", _targetPopulation, _rewardBonus), _frescoId);
		}

		/// <summary>
		/// Names the quest started after this one.
		/// </summary>
		public override List<string> Next()
		{
			return new List<string> { "QuestAssimilation" };
		}
	}
}
