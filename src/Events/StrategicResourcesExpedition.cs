/*
 * Handles a finished strategic-resource expedition in the current cell and starts the next one.
 * Except on the first run, it computes the expedition's yield and, with a 20 in 99 chance, runs
 * one random expedition event instead of paying out; otherwise the yield is added to stock and
 * announced. Completed cells are recorded for achievements. The cell's active task is then
 * replaced by a new expedition task whose FinalEventId names this event, so each completion runs
 * Begin again; FreeMode pays out without rescheduling.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Events {
    public class StrategicResourcesExpedition : GameEvent {
        /// <summary>
        /// When true, Begin only schedules the first expedition and then clears the flag.
        /// </summary>
        public bool FirstRun;
        /// <summary>
        /// Pays out without a random event and without scheduling a new task; it is reset after one
        /// use.
        /// </summary>
        public bool FreeMode;
        private int _eventChance = 20;
        private string[] _events = {
            "RandomStrayedExpedition",
            "RandomMissingCargo",
            "RandomWrathOfGod", 
            "RandomExpeditionRaid",
            "RandomTribeHelp",
            "RandomHelpOfGod",
            "RandomIncreaseDevelop"
        };
        
        private readonly string[] _egyptCells = {
            "ED01",
            "ED02",
            "ED03",
            "ED04",
            "ED05",
            "ED06",
            "ED07",
            "ED08",
            "ED09",
            "ED10"
        };

        /// <summary>
        /// Cap on RandomIncreaseDevelop level-ups per strategic resource, counted in
        /// Globals.ResourceDevelopLevelUps.
        /// </summary>
        private readonly int _LevelUpLimit = 10;
        
        public StrategicResourcesExpedition() {
        }

        /// <summary>
        /// Food per expedition, rounded down, so a modifier of 1.5 gives 3.
        /// </summary>
        public static int FoodCost => Mathf.FloorToInt(2f * Global.GlobalsEvent.ExpeditionCostModifier);

        public override void Begin() {
            var result = GC.GetResultForExpedition(CurrentCell);
            var resultMessage = string.Join(
                " ",
                result.Select(x => string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"), Consts.Resource.ResourceToIcon[x.Key])).ToArray());
            if (!FirstRun) {
                if (CurrentCell.ID == "ED03")
                {
                    GameContext.Current.Events["globals"].Set("StrategicResourceFound", true);
                }
                // Unity's int Random.Range excludes 100, so only rolls of 1 to 20 out of 1 to 99
                // allow an event, and FreeMode never allows one.
                var noEvent = _eventChance < Random.Range(1, 100) || FreeMode;
                if (!noEvent) {
                    var events = _events.Where(x => ((ExpeditionEvent)GC.Events[x]).CanBeStarted(CurrentCell)).ToList();
                    // In Egypt cells only good events may be rolled.
                    if (_egyptCells.Contains(CurrentCell.ID)) {
                        events.RemoveAll(x => !GC.Events[x].Good());
                    }
                    // Null if the cell has no explored strategic-resource task; then develop cannot be rolled.
                    var resourceTask = 
                        CurrentCell.AssignedTasks.FirstOrDefault(x => x.IsStrategicResource && x.StrategicResourceExplored);
                    if (resourceTask == null
                        || (GC.GetEvent<Globals>().ResourceDevelopLevelUps.ContainsKey(resourceTask.StrategicResourceId)
                        && GC.GetEvent<Globals>().ResourceDevelopLevelUps[resourceTask.StrategicResourceId] >= _LevelUpLimit))
                    {
                        events.Remove("RandomIncreaseDevelop");
                    }
                    
                    if (events.Count > 0) {
                        // The highest random weight wins; RandomIncreaseDevelop draws at most 0.2,
                        // so it is picked less often than the others.
                        var eventId = events.Select(x => new {Id = x, Weight = (x == "RandomIncreaseDevelop") 
                                ? Random.value / 5f 
                                : Random.value})
                            .OrderByDescending(x => x.Weight).First().Id;
                        // When an event runs, the yield is not added here.
                        GC.RunEvent(eventId, CurrentCell);
                        GC.Events["RandomEventManager"].SafeCall<object>("ExpeditionEventExecuted", eventId);
                        if (eventId == "RandomIncreaseDevelop")
                        {
                            var resourceId = resourceTask.StrategicResourceId;
                            if (!GC.GetEvent<Globals>().ResourceDevelopLevelUps.ContainsKey(resourceId))
                            {
                                GC.GetEvent<Globals>().ResourceDevelopLevelUps[resourceId] = 0;
                            }
                            GC.GetEvent<Globals>().ResourceDevelopLevelUps[resourceId]++;
                        }
                        // A strayed expedition also skips the completion record, the achievements
                        // and the scheduling of a new task.
                        if (eventId == "RandomStrayedExpedition") {
                            return;
                        }
                        // On ES02 the Sinai copper flag is set unless the event was
                        // RandomMissingCargo; without an event it is set only outside FreeMode.
                        if (CurrentCell.ID == "ES02" && eventId != "RandomMissingCargo")
                        {
                            GC.Events["globals"].Set("SinaiCopperExpeditionCompleted", true);
                        }
                    }
                    else {
                        noEvent = true;
                    }
                }
                // Each cell is stored once, so ten distinct cells are needed for the achievement.
                if (Global.GlobalsEvent.CompletedExpeditions.All(x => x != CurrentCell.ID))
                {
                    Global.GlobalsEvent.CompletedExpeditions.Add(CurrentCell.ID);
                }
                if (Global.GlobalsEvent.CompletedExpeditions.Count >= 10)
                {
                    RewardAchieve("STNDRT_EXPEDITION");
                }
                if (CurrentCell.HasTask("incense")) {
                    RewardAchieve("STNDRT_MIRRA");
                }
                // This is reached when no event was rolled or none could be started.
                if (noEvent) {
                    foreach (var pair in result) {
                        GC.ResourcesContext[pair.Key].Count += pair.Value;
                    }
                    UI.AddNotification(this, "icon_djed", "menu_green", "MoveCamera",
                        LM.Get("strategic_resource_expedition_notification", LM.GetRegionName(this.CurrentCell.ID), resultMessage), true);
                    if (this.CurrentCell.ID == "ES02" && !this.FreeMode)
                    {
                        GC.Events["globals"].Set("SinaiCopperExpeditionCompleted", true);
                    }
                }
            }
            if (FreeMode) {
                FreeMode = false;
                return;
            }
            FirstRun = false;
            var anim = "work_man_exploring";
            var background = "district_pasture";
            // Animation and background come from the cell's explored strategic resource, falling
            // back to exploring defaults, and sea cells use their land type's background.
            var strategicTask = CurrentCell.AssignedTasks
                .FirstOrDefault(x => x.IsStrategicResource && x.StrategicResourceExplored);
            if (strategicTask != null) {
                var resource = GC.StrategicResources[strategicTask.Name];
                anim = resource.WorkerAnimationId;
                background = resource.WorkerBackgroundId;
            }
            if (CurrentCell.CellLandType.ID == "land_sea")
            {
                background = CurrentCell.CellLandType.WorkerBackground;
            }
            // The active task is cancelled before the new expedition task is created.
            CurrentCell.CancelTask(CurrentCell.ActiveTask, false, true);
            TaskTemplate.CreateTaskFrom<StrategicResourcesExpeditionTemplate>(CurrentCell, (task) => {
                task.Name = "StrategicResourcesExpedition";
                task.Complexity = GC.GetExpeditionDuration();
                task.Capacity = 1;
                task.TaskIconId = "icon_legs";
                task.TaskBackgroundId = "work_gold";
                task.WorkerAnimationId = anim;
                task.WorkerBackgroundId = background;
                task.CancelableWhenEmpty = true;
                task.FinalEventId = "StrategicResourcesExpedition";
                task.TaskEffect = true;
                task.WorkerRequired = true;
                task.SourceTypeId = "workers";
                // Food enters as a negative price equal to FoodCost.
                task.Prices.Add("food", -FoodCost);
            }, false);
        }

        public void MoveCamera() {
            if (this.CurrentCell != null && this.CurrentCell.IsExplored) {
                UI.MoveCameraTo(this.CurrentCell, 1, null);
            }
        }
    }
}
