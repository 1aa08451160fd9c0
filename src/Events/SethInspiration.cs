/*
 * Lasts one turn longer than a society raid and keeps Global.SethInspirationEnabled set from Begin
 * until End. End clears the flag and adds a notification that calls ShowResult by name.
 */
using UnityEngine;

namespace Events
{
    public class SethInspiration : GameEventWithUtils
    {
        public SethInspiration() {
        }

        public override void Begin() {
            // The extra turn keeps the flag set for one turn beyond RaidDuration.
            Duration = RaidSocietyTaskTemplate.RaidDuration + 1;
            Global.SethInspirationEnabled = true;
            UI.AddEffect(this, "icon_sword", "menu_green", "ShowDialog", LM.Get("random_sandstorm_title_seth"));
            this.PlaySoundInQueue(EventSoundType.Positive, true);
            ShowDialog();
        }

        public void ShowDialog() {
            UI.ShowDialog(LM.Get("random_sandstorm_title_seth"), LM.Get("random_sandstorm_text_seth", Duration), "expedition_military_1", "top");
        }

        public override void Step() {
            Duration--;
        }

        public override void End() {
            Global.SethInspirationEnabled = false;
            // The notification calls ShowResult by its name.
            UI.AddNotification(this, "icon_sword", "menu_red", "ShowResult", LM.Get("random_sandstorm_result_title_seth"), true);
        }

        public void ShowResult() {
            UI.ShowDialog(LM.Get("random_sandstorm_result_title_seth"), LM.Get("random_sandstorm_result_text_seth"), "expedition_military_1", "top");
        }
    }
}
