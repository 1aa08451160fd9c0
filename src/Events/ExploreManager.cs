/*
 * Runs after a cell is explored. It first adds explore tasks for the cell's unexplored neighbours,
 * then tests which region, people and sea milestones the exploration completes and starts the
 * matching events by name. Most milestones go through RunEventOnce, which records names in
 * _startedEvents so each is started at most once per ExploreManager instance. The single-cell
 * checks for EV01, ED09 and ED07 call GC.RunEvent directly without that record. In the
 * company_sandbox mode only the neighbour tasks are added.
 */
using System.Linq;

namespace Events
{
    public class ExploreManager : GameEvent
    {
        /// <summary>
        /// Names already handed to GC.RunEvent by RunEventOnce; a name is added before the call,
        /// whatever that call then does.
        /// </summary>
        private System.Collections.Generic.List<string> _startedEvents = new System.Collections.Generic.List<string>();
        
        public ExploreManager()
        {
        }

        public override void Begin()
        {
            // Scans the city cells for this id; any cell not found there is treated as an Egypt
            // cell.
            MapContext mapContext = GC.City.GetAllCells().Any<CellContext>((System.Func<CellContext, bool>) (x => x.ID == this.CurrentCell.ID)) ? GC.City : GC.Egypt;
            foreach (string connectedCellId in GC.CellConnections[this.CurrentCell.ID].ConnectedCellIds)
            {
                // A neighbour gets a task only if it is unexplored and has no task_explore yet, so
                // exploring two adjacent cells does not give a shared neighbour two tasks.
                if (!mapContext.Cells[connectedCellId].IsExplored && Global.HasNoTask(mapContext, connectedCellId, "task_explore"))
                    Global.AddExploreTask(mapContext.Cells[connectedCellId]);
            }
            // Sandbox games stop here, so no milestone event or achievement fires there.
            if (Global.GameParamSelected("company_sandbox"))
                return;

            if (mapContext.Name == "city" && 
                GC.City.GetAllCells().TrueForAll((System.Predicate<CellContext>) (x => x.IsExplored)))
                this.RunEventOnce("AllCityExplored", this.CurrentCell);
            
            // IsAllExplored looks cells up through GC.FindCell, not mapContext, so these lists are
            // tested after an exploration on either map.
            if (this.IsAllExplored("MS01", "MS02", "MS03", "MS04", "MS05", "MS07", "MS08", "MS09", "MV01", "MV02", "MV03", "MV04"))
                this.RunEventOnce("SaqqaraExplored", this.CurrentCell);
            
            if (this.IsAllExplored("ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10"))
                this.RunEventOnce("UpperEgyptExplored", this.CurrentCell);
            
            if (mapContext.Name == "egypt" && 
                GC.Egypt.GetAllCells().TrueForAll((System.Predicate<CellContext>) (x => x.IsExplored)))
            {
                this.RewardAchieve("EXPLORE_EGYPT");
                this.RunEventOnce("AllEgyptExplored", this.CurrentCell);
            }
            
            // Libyan and Asian events need an id without the "ED" prefix, while nubian matches any
            // Egypt cell; e.g. a libyan society on ED05 starts nothing, but a nubian one on ED12
            // starts NubiansExplored.
            if (mapContext.Name == "egypt" && this.CurrentCell.HasSociety)
            {
                string raceId = GC.Societies[this.CurrentCell.SocietyId].RaceId;
                if (!this.CurrentCell.ID.StartsWith("ED"))
                {
                    if (raceId == "libyan")
                        this.RunEventOnce("LibyansExplored", this.CurrentCell);
                    
                    if (raceId == "asian")
                        this.RunEventOnce("AsiansExplored", this.CurrentCell);
                }
                
                if (raceId == "nubian")
                    this.RunEventOnce("NubiansExplored", this.CurrentCell);
            }
            
            if (this.IsAllExplored("ED11", "ED12"))
                this.RunEventOnce("LowerNubiaExplored", this.CurrentCell);
            
            if (this.IsAllExplored("ED13", "ED14"))
                this.RunEventOnce("UpperNubiaExplored", this.CurrentCell);
            
            if (this.CurrentCell.ID == "EV01")
                GC.RunEvent("SyriaExplored", this.CurrentCell);
            
            if (this.CurrentCell.ID == "ED09")
                GC.RunEvent("HierakonpolisExplored", this.CurrentCell);
            
            if (this.CurrentCell.ID == "ED07")
                GC.RunEvent("AbydosExplored", this.CurrentCell);
            
            if (this.CurrentCell.ID == "EW01" || this.CurrentCell.ID == "EW02" || this.CurrentCell.ID == "EW03" || this.CurrentCell.ID == "EW04" || this.CurrentCell.ID == "EW05" || this.CurrentCell.ID == "EW06" || this.CurrentCell.ID == "EW07")
                this.RunEventOnce("SeaExplored", this.CurrentCell);
            
            // Needs every travel completed and every Egypt cell explored; All over an empty
            // GC.Travels is true, so then only the cell test counts.
            if (!GC.Travels.Values.All<TravelContext>((System.Func<TravelContext, bool>) (x => x.Completed)) || !GC.Egypt.GetAllCells().TrueForAll((System.Predicate<CellContext>) (x => x.IsExplored)))
                return;
            
            this.RunEventOnce("AllWorldExplored", null);
        }

        private bool IsAllExplored(params string[] cellIds)
        {
            // All stops at the first unexplored id; an empty list would return true.
            return ((System.Collections.Generic.IEnumerable<string>) cellIds).All<string>((System.Func<string, bool>) (t => GC.FindCell(t).IsExplored));
        }

        private void RunEventOnce(string eventName, CellContext cell)
        {
            if (_startedEvents.Contains(eventName))
                return;
            _startedEvents.Add(eventName);
            GC.RunEvent(eventName, cell);
        }
    }
}
