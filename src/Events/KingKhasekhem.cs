/*
 * Adds 200 separatists to the running civil war trial through its rounding SeparatistsAmount
 * property and shows a dialog with a picture taken from one cell's land.
 */
#region

using Newtonsoft.Json;

#endregion

namespace Events
{
    public class KingKhasekhem : GameEvent
    {
        public const int SeparatistBonus = 200;

        public override void Begin()
        {
            UI.ExecuteInQueue(() =>
            {
                // The check runs when the queued action executes, so a trial that has ended by
                // then gets no bonus and no dialog.
                if (GC.Events[Constants.Event_CivilWarTrial].IsEnded()) return;

                var evt = GC.GetEvent<CivilWarTrial>();
                evt.SeparatistsAmount += SeparatistBonus;

                PlaySoundInQueue(EventSoundType.Popup);
                string fresco = Global.GetFrescoByLand(GC.Egypt.Cells[Constants.Cell_ED09]);
                UI.CreateDialog(this, LM.Get("trial_civil_war_khasekhem_title"),
                    LM.Get("trial_civil_war_khasekhem_text", SeparatistBonus), fresco, "top", "expedition_military_5");
                UI.AddCloseButton();
                UI.ShowDialog();
            });
        }
    }
}
