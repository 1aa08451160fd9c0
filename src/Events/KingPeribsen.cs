/*
 * Adds 200 separatists to the running civil war trial and shows a dialog that links to a
 * background page through ShowInfo. ShowDialog and ShowInfo reopen each other by method name.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Events
{
    public class KingPeribsen : GameEvent
    {
        public const int SeparatistBonus = 200;
        
        public override void Begin()
        {
            UI.ExecuteInQueue(() =>
            {
                // Checked when the queued action runs, so an already ended trial is left alone and
                // no dialog appears.
                if (GC.Events[Constants.Event_CivilWarTrial].IsEnded()) return;
                
                PlaySoundInQueue(EventSoundType.Popup);
                ShowDialog();
                
                // Unlike KingKhasekhem, this event opens the dialog before it adds the
                // separatists.
                var evt = GC.GetEvent<CivilWarTrial>();
                evt.SeparatistsAmount += SeparatistBonus;
            });
        }
        
        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_civil_war_king_peribsen_title"),
                LM.Get("history_event_peribsen_apostasy_text"), Constants.King_Peribsen, "left");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
                Constants.Method_ShowDialog);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
        
        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_civil_war_king_peribsen_title"),
                LM.Get("trial_civil_war_king_peribsen_text", SeparatistBonus), Constants.King_Peribsen, "left");
            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"),
                Constants.Method_ShowInfo);
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
