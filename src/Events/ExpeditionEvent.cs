/*
 * Expedition event base: every cell qualifies unless CanBeStarted is overridden, and MoveCamera
 * pans only to an explored current cell.
 */
namespace Events
{
    public class ExpeditionEvent : GameEvent
    {
        public virtual bool CanBeStarted(CellContext cell)
        {
            return true;
        }

        public void MoveCamera()
        {
            if (CurrentCell != null && CurrentCell.IsExplored)
            {
                UI.MoveCameraTo(CurrentCell);
            }
        }
    }
}
