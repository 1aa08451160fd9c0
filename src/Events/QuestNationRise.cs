/*
 * Runs a quest that completes as soon as any city cell has a temple task. Begin stores the
 * localized title of the chosen starting spirits for the texts, and each Step counts down a
 * three-step window. End always pays authority, and grants QUEST_3 only if the window had not run
 * out. The dialogs reach one another through buttons that name methods, and the chain continues
 * with QuestNewChiefdom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class QuestNationRise : GameEvent
    {
        private int _gameTarget = 100;
        private int _rewardBonus = 10;

        /// <summary>
        /// Null if none of the three spirits bonuses is selected; if several are selected, the last
        /// one checked (evil) wins.
        /// </summary>
        private string _selectedGod;

        /// <summary>
        /// Steps left for the achievement. It may go negative, since Step keeps decrementing
        /// without a floor.
        /// </summary>
        private int _turnsToReward = 3;

        public override void Begin()
        {
            if (GC.Bonuses["start_spirits_frendly"].Selected)
                _selectedGod = LM.Get("start_spirits_frendly_title");
            if (GC.Bonuses["start_spirits_neutral"].Selected)
                _selectedGod = LM.Get("start_spirits_neutral_title");
            if (GC.Bonuses["start_spirits_evil"].Selected)
                _selectedGod = LM.Get("start_spirits_evil_title");

            UI.AddEffect(this, "icon_temple", "menu_gold", "ShowDialog",
                LM.Get("quest_nation_rise_title"));
            UI.HideTooltipForEffect(this);
            PlaySoundInQueue(EventSoundType.Popup);

            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("quest_nation_rise_title"),
                LM.Get("quest_nation_rise_text", _selectedGod, _rewardBonus),
                "building_temple", "top", string.Empty);
            if (Global.GameParamSelected("company_full"))
            {
                UI.AddButton(LM.Get("quest_new_society_button_target_text"), LM.Get("quest_new_society_button_target_tooltip"),
                    "ShowTarget");
            }
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowTarget()
        {
            UI.CreateDialog(this, LM.Get("quest_new_society_target_title"), LM.Get("quest_new_society_target_text", _gameTarget),
                "building_temple", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void ShowMeaning()
        {
            UI.CreateDialog(this, LM.Get("quest_nation_rise_info_title"),
                LM.Get("quest_nation_rise_info_text"),
                "building_temple", "top", string.Empty);
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowHelp()
        {
            // The help text takes another localized string as its argument rather than a number.
            UI.CreateDialog(this, LM.Get("quest_nation_rise_help_title"),
                LM.Get("quest_nation_rise_help_text", LM.Get("quest_nation_rise_help_target")),
                "building_temple", "top", string.Empty);
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowMeaning");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        

        public override void Step()
        {
            _turnsToReward--;
        }

        public override bool IsEnded()
        {
            // Checks every city cell on each call, and a "temple" task on any one of them ends the
            // quest.
            return GC.City.Cells.Values.Any(x => x.HasTask("temple"));
        }

        public override void End()
        {
            // After three steps or fewer the counter is still 0 or more and QUEST_3 is granted. A
            // fourth step makes it -1, so the achievement is skipped, while the authority reward
            // below is paid in both cases.
            if (_turnsToReward >= 0)
                RewardAchieve("QUEST_3");
            GC.ResourcesContext["authority"].Count += _rewardBonus;
            PlaySoundInQueue(EventSoundType.Positive);
            UI.ShowDialog(LM.Get("quest_nation_rise_completed_title"),
            LM.Get("quest_nation_rise_completed_text", _selectedGod, _rewardBonus),
                "building_temple", "top");
        }

        public override List<string> Next()
        {
            return new List<string> { "QuestNewChiefdom" };
        }
    }
}
