/*
 * A one-turn notice event: it plays a positive sound, pins an effect icon that reopens the dialog
 * through the method name "ShowDialog", and shows a dialog naming a society. The dialog can also
 * offer camera jumps to the event's cell and to that society's origin cell. Step counts Duration
 * down from 1, so the event lasts a single turn.
 */
namespace Events
{
    public class AttackCancelled : GameEvent
    {
        public string IconId;
        public string SocietyId;
        public string CellId;

        public AttackCancelled() { }

        public override void Begin() {
            Duration = 1;
            PlaySoundInQueue(EventSoundType.Positive);
            UI.AddEffect(this, IconId, "menu_green",
                "ShowDialog", LM.Get("event_attack_cancelled_header"));
            ShowDialog();
        }

        public override void Step() {
            Duration--;
        }

        public void ShowDialog()
        {
            // CellId must be set before Begin. Without it the dialog is skipped and an error is
            // logged.
            if (string.IsNullOrEmpty(CellId)) { 
                UnityEngine.Debug.LogError("AttackCancelled: Cell is null.");
                return;
            }
            SocietyContext society = GC.FindSociety(SocietyId);
            if (society == null) return;
            // The cell is looked up in the city first, and otherwise in the Egypt map.
            CellContext cell = GC.City.Cells.ContainsKey(CellId) ? GC.City.Cells[CellId] : GC.Egypt.Cells[CellId];

            string header = LM.Get("event_attack_cancelled_header");
            string text = LM.Get("event_attack_cancelled_description", society.CultOnlyName, Global.GetNotificationTurnsLeftString(Duration));
            string fresco = "happy-4";
            
            UI.CreateDialog(this, header, text, fresco, "top", string.Empty);
            // Each jump button is added only when its target cell is explored, so the dialog can
            // end up with just the close button.
            if (cell.IsExplored)
                UI.AddButton(LocalizationManager.Get("event_attack_cancelled_button_watch"), 
                    LocalizationManager.Get("event_attack_cancelled_button_watch_tooltip"), 
                    () => MoveCameraTo(cell));
            CellContext societyOrigin = society.GetSocietyOriginCell();
            if (societyOrigin != null && societyOrigin.IsExplored)
                UI.AddButton(LocalizationManager.Get("event_attack_cancelled_button_find_enemy"), 
                    LocalizationManager.Get("event_attack_cancelled_button_find_enemy_tooltip", society.CultOnlyName), 
                    () => MoveCameraTo(societyOrigin));
            UI.AddCloseButton();

            UI.ShowDialog();
        }

        private void MoveCameraTo(CellContext cell)
        {
            UI.MoveCameraTo(cell, 1.0f);
        }
    }
}
