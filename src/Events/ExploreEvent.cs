/*
 * Explores one cell in two steps. The callback passed to UI.MoveCameraTo removes the fog for the
 * cell and plays a sound. An action passed to UI.ExecuteInQueue marks the cell explored and starts
 * ExploreManager with that same cell.
 */
namespace Events
{
    public class ExploreEvent : GameEvent
    {
        public ExploreEvent()
        {
        }

        public override bool CanWeStart()
        {
            // A null cell or one already explored gives nothing to do.
            return this.CurrentCell != null && !this.CurrentCell.IsExplored;
        }

        public override void Begin()
        {
            UI.MoveCameraTo(this.CurrentCell, 1f, (System.Action) (() =>
            {
                MapViewController current = MapViewController.GetCurrent();
                
                current.RemoveFogForCell_Alternative(this.CurrentCell);
                
                SS.PlayImmediately("order_explore_whoosh");
            }));
            UI.ExecuteInQueue((System.Action) (() =>
            {
                // Explore comes before ExploreManager so its checks already count this cell as
                // explored.
                this.CurrentCell.Explore();
                GC.RunEvent("ExploreManager", this.CurrentCell);
            }));
        }
    }
}
