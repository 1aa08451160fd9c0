/*
 * Applies the penalty for losing the Egypt union, either after an accepted ultimatum or after a
 * lost battle. Begin records the failure in globals, lowers food, production and luxury through
 * event modifiers, improves relations with Upper Egypt, hands ED01–ED03 to Upper Egypt and
 * immediately starts NewKingdom. The event stays open until MenesProjectEnded is set, after which
 * End removes the modifiers, gives ED03 the horus cult and shows the result.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    public class EgyptUnionTrialFailed : GameEvent
    {
        private bool _ultimatumAccepted;
        private string _costText;
        private int relationsBonus;

        public bool MenesProjectEnded;

        public override void Begin()
        {
            GC.Events["globals"].Set("trial_finish_3", "fail");
            _ultimatumAccepted = GC.GetEvent<Globals>().UltimatumAccepted;
            // 80 after an accepted ultimatum and 50 otherwise; the same flag also picks the dialog
            // text in ShowDialog.
            relationsBonus = _ultimatumAccepted ? 80 : 50;
            _costText = LM.Get("trial_egypt_union_failed_cost", 10);
            // Registered under this event and these resource keys, which End passes back to remove
            // them.
            Global.EventModBonusSet(this, "food", 0.9f, "events");
            Global.EventModBonusSet(this, "production", 0.9f, "events");
            Global.EventModBonusSet(this, "luxury", 0.9f, "events");

            // As in ClearUpperEgyptCells, the society may be missing.
            var upperEgypt = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
            if (upperEgypt != null)
                upperEgypt.PlayerRelationship().SetLevelSilent(upperEgypt.PlayerRelationship().Level + relationsBonus);

            // Runs after the relations change. If the society is missing, it logs an error and
            // returns without changing any cells.
            ClearUpperEgyptCells();

            UI.AddEffect(this, "icon_djed", "menu_red", "ShowEffect", LM.Get("trial_egypt_union_failed_effect_title"));
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowDialog();

            GC.RunEvent("NewKingdom");
        }

        public void ShowDialog()
        {
            var text = _ultimatumAccepted
                ? LM.Get("trial_egypt_union_failed_text", relationsBonus, _costText)
                : LM.Get("trial_egypt_union_failed_text_in_battle", relationsBonus, _costText);
            UI.CreateDialog(this, LM.Get("trial_egypt_conquer_failed_title"), text,
                "narmer_palette", "left");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowCompletedInfo");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowCompletedInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_narmer_win_title"),
                LM.Get("trial_egypt_union_narmer_win_text"), "narmer_palette", "left");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_failed_effect_title"),
                LM.Get("trial_egypt_union_failed_effect_text", _costText), "village_egyptian", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override bool IsEnded()
        {
            // Only the public MenesProjectEnded flag ends this event; Duration plays no part.
            return MenesProjectEnded;
        }

        public override void End()
        {
            Global.EventModifierBonusRemove(this, "food");
            Global.EventModifierBonusRemove(this, "production");
            Global.EventModifierBonusRemove(this, "luxury");

            // Expects ED03 to still hold the society that ClearUpperEgyptCells marked as
            // controlled.
            GameContext.Current.Egypt.Cells["ED03"].SocietyContext.CultId = "horus";

            UI.AddNotification(this, "icon_djed", "menu_green", "ShowResult",
                LM.Get("trial_egypt_union_failed_effect_title"), true);
            PlaySoundInQueue(EventSoundType.Positive, true);
            ShowResult();
        }

        public void ShowResult()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_failed_effect_title"),
                LM.Get("trial_egypt_union_failed_effect_completed_text", _costText), "village_egyptian", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        private void ChangeRelations(CellContext cell, int bonus)
        {
            if (cell.HasSociety && cell.SocietyContext.OriginCultId == "upper_egypt" &&
                cell.SocietyContext.ControlType == SocietyControlType.Independent)
                cell.SocietyContext.PlayerRelationship().SetLevelSilent(
                    cell.SocietyContext.PlayerRelationship().Level + bonus);
        }

        private void ClearUpperEgyptCells()
        {
            var upperEgypt = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
            if (upperEgypt == null)
            {
                Debug.LogError("Failed to find upper egypt society");
                return;
            }

            // ED01 and ED02 are each emptied first, cancelling any running effect task, and then
            // attached to Upper Egypt. ED03 keeps its society but becomes controlled with the
            // upper_egypt cult.
            ClearCellFromSociety("ED01");
            ClearCellFromSociety("ED02");
            SocietyController.Instance.AddCellToSociety(GameContext.Current.Egypt.Cells["ED01"], upperEgypt);
            SocietyController.Instance.AddCellToSociety(GameContext.Current.Egypt.Cells["ED02"], upperEgypt);

            var ed03 = GameContext.Current.Egypt.Cells["ED03"];
            ed03.SocietyContext.ControlType = SocietyControlType.Controlled;
            ed03.SocietyContext.CultId = "upper_egypt";
        }

        private void ClearCellFromSociety(string cellId)
        {
            var ed01 = GameContext.Current.Egypt.Cells[cellId];
            if (ed01.ActiveEffectTask != null)
                ed01.CancelTask(ed01.ActiveEffectTask, true, true);
            SocietyController.Instance.RemoveSociety(ed01);
        }
    }
}
