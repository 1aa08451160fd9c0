/*
 * Sends the player to take the Sinai copper region. Begin reveals cells EV04, ES01 and ES02 if
 * they are unexplored, then opens a dialog that links to help, meaning and, in the full campaign,
 * the long-term target. The quest ends once the society at ES02 is no longer independent and the
 * global SinaiCopperExpeditionCompleted flag is set. End pays 50 production and grants QUEST_7 if
 * the CivilWarTrial event never ran, then chains to LowerNubiaConquest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Events{
    public class QuestSinaiCopper : GameEvent
    {
        private int _reward = 50;

        private int _gameTarget = 100;

        public QuestSinaiCopper()
        {
        }

        public override void Begin()
        {
            // Each reveal is a separate queued effect, so the cells open one after another with
            // the Explore coroutine's pause between them.
            if (!GC.Egypt.Cells["EV04"].IsExplored)
            {
                EffectQueue.Add(() => this.Explore(GC.Egypt.Cells["EV04"]));
            }
            if (!GC.Egypt.Cells["ES01"].IsExplored)
            {
                EffectQueue.Add(() => this.Explore(GC.Egypt.Cells["ES01"]));
            }
            if (!GC.Egypt.Cells["ES02"].IsExplored)
            {
                EffectQueue.Add(() => this.Explore(GC.Egypt.Cells["ES02"]));
            }
            UI.AddEffect(this, "icon_ore_copper", "menu_gold", "ShowDialog", LM.Get("quest_sinai_copper_title"));
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("quest_sinai_copper_title"), LM.Get("quest_sinai_copper_text", _reward), "expedition_prepare");
            if (Global.GameParamSelected("company_full"))
            {
                UI.AddButton(LM.Get("quest_new_society_button_target_text"), LM.Get("quest_new_society_button_target_tooltip"), "ShowTarget");
            }
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            // The move button centres the camera on ES02, the cell that IsEnded checks.
            UI.AddButton(LM.Get("button_move_text"), LM.Get("quest_new_capital_button_tooltip"), () =>
            {
                UI.MoveCameraTo(GC.Egypt.Cells["ES02"]);
            });
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        /// <summary>
        /// Reached from the help dialog's meaning button; it leads back to help or the main dialog.
        /// </summary>
        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("quest_sinai_copper_title"), LM.Get("quest_sinai_copper_info_text"), "expedition_prepare");
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("quest_sinai_copper_title"), LM.Get("quest_sinai_copper_help_text"), "expedition_prepare");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowInfo");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowTarget()
        {
            UI.CreateDialog(this, LM.Get("quest_new_society_target_title"), LM.Get("quest_new_society_target_text", _gameTarget), "expedition_prepare");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        /// <summary>
        /// Coroutine run by EffectQueue. It reveals the cell, cancels any pending explore task,
        /// notifies ExploreManager and then waits half a second before the queue goes on.
        /// </summary>
        private IEnumerator Explore(CellContext cell)
        {
            cell.Explore();
            cell.CancelTask(cell.FindTask("task_explore"));
            GC.RunEvent("ExploreManager", cell);
            yield return new WaitForSeconds(0.5f);
        }

        public override bool IsEnded()
        {
            // Both conditions are needed: ES02 must be held by a non-independent society and the
            // expedition flag must be set in the globals event.
            return GC.Egypt.Cells["ES02"].SocietyContext.ControlType != SocietyControlType.Independent && GC.Events["globals"].Get<bool>("SinaiCopperExpeditionCompleted");
        }

        public override void End()
        {
            GC.ResourcesContext["production"].Count += _reward;
            // QUEST_7 is granted directly through SteamWrapper rather than through RewardAchieve.
            if (!GC.Events["CivilWarTrial"].WasRun)
            {
                SteamWrapper.SetAchievement("QUEST_7");
            }
            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(this, LM.Get("quest_sinai_copper_title_final"), LM.Get("quest_sinai_copper_text_final", _reward), "caravan-egyptian-1");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override List<string> Next()
        {
            return new List<string> {"LowerNubiaConquest"};
        }
    }
}
