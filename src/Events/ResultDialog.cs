/*
 * Shows a combat result dialog. Begin queues ShowDialog by name, which pops the next entry from
 * CombatController's ResultDialogInfos and builds a dialog with a positive or negative sound.
 */
namespace Events
{
	public class ResultDialog : GameEvent
    {
        public ResultDialog()
        {
        }

        public override void Begin()
        {
            UI.ExecuteInQueue("ShowDialog");
        }

        public void ShowDialog()
        {
            // Each call consumes one entry. A null entry only logs an error and shows nothing.
            var dialogInfo = CombatController.Instance.ResultDialogInfos.Pop();
            if (dialogInfo == null)
            {
                UnityEngine.Debug.LogError("dialogInfo is null");
                return;
            }
            PlaySoundInQueue(dialogInfo.GoodEvent ? EventSoundType.Positive : EventSoundType.Negative);
            EventDialogController.CreateDialog(
                this,
                dialogInfo.Header,
                dialogInfo.Message,
                dialogInfo.CalsatroId,
                "top",
                false,
                dialogInfo.FrescoForeground
            );
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this);
        }
    }
}
