/*
 * Runs a quest tied to cell ED03 of the Egypt map: Begin records how many strategic-resource tasks
 * that cell has, and the dialog shows how many remain unexplored. Completion does not depend on
 * that count, because IsEnded reads the StrategicResourceFound flag on the globals event. End pays
 * fixed production and luxury, grants QUEST_6 before turn 115 and leads to QuestSinaiCopper. As in
 * the other quests, button strings name the dialog methods of this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class QuestMemphisStone : GameEvent
    {
        private int _productionBonus = 30;
        private int _luxuryBonus = 15;
        private int _gameTarget = 100;

        private int _targetCount;

        public override void Begin()
        {
            // Counted once at start, so strategic tasks added to ED03 later are not included.
            _targetCount = GC.Egypt.Cells["ED03"].AssignedTasks.Count(x => x.IsStrategicResource);
            // If the flag is already set, Begin returns before the camera move, the effect icon
            // and the dialog.
            if (IsEnded())
                return;
            UI.MoveCameraTo(GC.Egypt.Cells["ED03"], 1f);
            UI.AddEffect(this, "icon_stones_travertine", "menu_gold", "ShowDialog",
            LM.Get("quest_memphis_stone_title"));
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            // Recounted each time the dialog opens, so the remaining figure (target minus
            // explored) falls as resources are explored. Example: 3 resources with 1 explored
            // shows 2.
            var value = GC.Egypt.Cells["ED03"].AssignedTasks.Count(x =>
            x.IsStrategicResource && x.StrategicResourceExplored);
            UI.CreateDialog(this, LM.Get("quest_memphis_stone_title"),
            LM.Get("quest_memphis_stone_text",
                _targetCount,
                _productionBonus,
                _luxuryBonus,
                _targetCount - value), "stone_transporting", "top", string.Empty);
            
            if (Global.GameParamSelected("company_full"))
            {
                UI.AddButton(LM.Get("quest_new_society_button_target_text"),
                LM.Get("quest_new_society_button_target_tooltip"), "ShowTarget");
            }
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            // This button takes a lambda that moves the camera directly instead of naming a
            // method.
            UI.AddButton(LM.Get("button_move_text"), LM.Get("quest_new_capital_button_tooltip"),
            () => { UI.MoveCameraTo(GC.Egypt.Cells["ED03"], 1.5f); });
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("quest_memphis_stone_title"), LM.Get("quest_memphis_stone_info_text"),
            "stone_transporting", "top", string.Empty);
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("quest_memphis_stone_title"),
                LM.Get("quest_memphis_stone_help_text"),
                "stone_transporting", "top", string.Empty);
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowTarget()
        {
            UI.CreateDialog(this, LM.Get("quest_new_society_target_title"), 
                LM.Get("quest_new_society_target_text", _gameTarget),
                "stone_transporting", "top", string.Empty);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        public override bool IsEnded()
        {
            // Depends only on the shared flag, so the counts on ED03 never end the quest by
            // themselves.
            return GC.Events["globals"].Get<bool>("StrategicResourceFound");
        }

        public override void End()
        {
            // Flat rewards, not scaled by _targetCount, which only appears in the text.
            GC.ResourcesContext["production"].Count += _productionBonus;
            GC.ResourcesContext["luxury"].Count += _luxuryBonus;
            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(this, LM.Get("quest_memphis_stone_completed_title"),
            LM.Get("quest_memphis_stone_completed_text", _targetCount, _productionBonus, _luxuryBonus),
            "stone_transporting", "top", string.Empty);
            UI.AddCloseButton();
            UI.ShowDialog();
            // The achievement needs completion before turn 115; the resource rewards are paid
            // either way.
            if (GC.Turn < 115)
            {
                SteamWrapper.SetAchievement("QUEST_6");
            }
        }

        public override List<string> Next()
        {
            return new List<string> { "QuestSinaiCopper" };
        }
    }
}
