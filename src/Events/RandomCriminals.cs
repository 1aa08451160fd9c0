/*
 * Runs a multi-turn crime event on either the city map or, when the Egypt map is unlocked and a
 * coin flip succeeds, the Egypt map. CanWeStart chooses the map and the criminal types that have
 * something to rob. Begin must follow it, because it picks one of those types and rolls the crime
 * and bust chances. Each Step first rolls whether the criminals are caught, which ends the event,
 * and otherwise rolls a robbery that drains a resource and places a repair task on a cell. The
 * dialog's two buttons let the player spend food or production to shift those two chances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Events
{
    public class RandomCriminals : GameEventWithUtils
    {
        /// <summary>
        /// Passed into the despoiled task as an int, so the numeric values matter. Tomb is used for
        /// wonders robbed by tomb raiders, and StrategicResource for every Egypt robbery.
        /// </summary>
        public enum RobberedItemType
        {
            Improvement = 0,
            Tomb = 1,
            StrategicResource = 2
        }

        /// <summary>
        /// Static, so it is shared by every instance, and the latest CanWeStart call decides which
        /// map all of them read.
        /// </summary>
        public static bool IsEgyptMapEvent;
        /// <summary>
        /// _crimeChance and _chanceToBeBusted are percentages compared against Random.Range(0, 101)
        /// in Step.
        /// </summary>
        private int _crimeChance;
        private int _chanceToBeBusted;
        private bool _isBusted;

        /// <summary>
        /// Repair costs are these fractions of the build cost: half for city improvements, and a
        /// quarter for Egypt strategic improvements and for wonders.
        /// </summary>
        private const float ImprovementCostModifier = 0.5f;
        private const float ImprovementEgyptCostModifier = 0.25f;
        private const float WonderCostModifier = 0.25f;
        private const float ResourceLostModifier = 0.3f;
        private const int CatchRobbersBonus = 5;
        /// <summary>
        /// Food paid per Investigate press. It grows by one after each press, as does the
        /// production cost of Beware.
        /// </summary>
        private int _currentFoodExpensions;
        private const int ReduceCrimeChanceBonus = 3;
        private int _currentProductExpensions;
        /// <summary>
        /// _lastRobberedCellId is where the robbery notification leads. _raidedCellId is set only
        /// by AddRobTask with a notification and is read by MoveToRaidedCell.
        /// </summary>
        private string _lastRobberedCellId, _raidedCellId;
        /// <summary>
        /// Indexes into _criminals, filled by CanWeStart and consumed by Begin.
        /// </summary>
        private List<int> _possibleRobbersIndexes;
        private int _currentCriminalIndex;
        /// <summary>
        /// Cells already robbed in this run of the event. RobCell skips them so no cell is robbed
        /// twice, and Begin clears the list.
        /// </summary>
        private readonly List<string> _robberedCells = new List<string>();
        /// <summary>
        /// Starts at 1 and drops on each Step, so End gives the achievement only when the criminals
        /// are caught on the first Step.
        /// </summary>
        private int _turnsToReward;

        /// <summary>
        /// JsonIgnore keeps the cell object out of JSON; on every read the cell is looked up again
        /// from the stored ID.
        /// </summary>
        [JsonIgnore]
        private CellContext _lastRobberedCell
        {
            get { return GC.GetCell(_lastRobberedCellId); }
            set { _lastRobberedCellId = value == null ? null : value.ID; }
        }

        [JsonIgnore]
        private Criminal _currentCriminal
        {
            // Reads the static _criminals array, so _currentCriminalIndex must be one of the
            // indexes produced by GetAvailableRobbersIndexes.
            get { return _criminals[_currentCriminalIndex]; }
        }

        private static readonly List<string> BanditsRobBuldings = new List<string>
        {
            "garden",
            "field_flax",
            "field_grain",
            "houses",
            "pasture"
        };

        /// <summary>
        /// Unlike the other lists, these are cell IDs, not task names; the bandit-net criminal
        /// matches cells by them.
        /// </summary>
        private static readonly List<string> BanditNetTargetCells = new List<string>
        {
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

        private static readonly List<string> RobbersRobBuldings = new List<string>
        {
            "houses",
            "workshop",
            "palace",
            "temple",
            "jewellery_workshop"
        };
        
        private static readonly List<string> TombRidersRobBuldings = new List<string>
        {
            "cemetery"
        };

        /// <summary>
        /// Order matters, because GetAvailableRobbersIndexes hard-codes 0 for bandits, 1 for the
        /// bandit net, 2 for robbers and 3 for tomb raiders. The two bandit entries share a fresco.
        /// </summary>
        private static readonly Criminal[] _criminals =
        {
            new Criminal("random_event_criminal_bandits_name", "criminal_bandits",
                "random_event_criminal_bandits",
                BanditsTarget,
                BanditsRobBuldings
            ),
            new Criminal("random_event_criminal_bandits_net_name", "criminal_bandits",
                "random_event_criminal_bandits_net",
                BanditsNetTarget,
                BanditNetTargetCells
            ),
            new Criminal("random_event_criminal_robbers_name", "criminal_robbers",
                "random_event_criminal_robbers",
                RobersTarget,
                RobbersRobBuldings
            ),
            new Criminal("random_event_criminal_tombriders_name", "criminal_tomb_raiders",
                "random_event_criminal_tomb_raiders",
                TombRidersTarget,
                TombRidersRobBuldings
            ),
        };

        public override bool CanWeStart()
        {
            // Re-rolled each time the event is considered, so the map chosen here is the one every
            // later method of the event reads.
            IsEgyptMapEvent = Global.EgyptMapUnlocked && Random.value > 0.5f;
            _possibleRobbersIndexes = GetAvailableRobbersIndexes();
            return _possibleRobbersIndexes.Count > 0;
        }

        public override void Begin()
        {
            // Both expense counters start at half the worker food cost, rounded up. For example,
            // WorkerFoodCost 5 gives 2.5, so the first Investigate costs 3 food and the first
            // Beware costs 3 production.
            _currentFoodExpensions = Mathf.CeilToInt(ImprovementCostModifier * GC.WorkerFoodCost);
            _currentProductExpensions = Mathf.CeilToInt(ImprovementCostModifier * GC.WorkerFoodCost);
            _isBusted = false;
            // Integer Random.Range excludes its upper bound, so the crime chance lands in 15–40
            // and the bust chance in 5–15.
            _crimeChance = Random.Range(15, 41);
            _chanceToBeBusted = Random.Range(5, 16);
            _turnsToReward = 1;
            // Requires CanWeStart to have filled _possibleRobbersIndexes with at least one entry.
            _currentCriminalIndex = _possibleRobbersIndexes[Random.Range(0, _possibleRobbersIndexes.Count)];
            _robberedCells.Clear();
            // "ShowEvent" is the method name the effect calls back, so it must keep matching
            // ShowEvent.
            UI.AddEffect(this, "icon_criminal", "menu_red", "ShowEvent", LM.Get(_currentCriminal.NameId), null);
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowEvent();
        }

        /// <summary>
        /// These checks are looser than the criminals' CellMatch predicates, since they don't test
        /// HasSociety or the Egypt control type. So a criminal can be chosen whose RobCell later
        /// finds no target and only logs a warning.
        /// </summary>
        private List<int> GetAvailableRobbersIndexes()
        {
            Dictionary<string, CellContext> cells = GetCells();
            List<int> robbers = new List<int>();
            // Bandits
            if (!IsEgyptMapEvent)
            {
                if (cells.Values.Any(x => x.IsExplored && x.AssignedTasks.Any(t => BanditsRobBuldings.Contains(t.Name))))
                {
                    robbers.Add(0);
                }
            }
            
            if(IsEgyptMapEvent)
            {
                if (cells.Values.Any(x => 
                    x.IsExplored && 
                    x.GetStrategicImprovementsLevel() > 1  &&
                    BanditNetTargetCells.Contains(x.ID)))
                {
                    robbers.Add(1);
                }
            }

            // Robbers
            if (!IsEgyptMapEvent)
            {
                if (cells.Values.Any(x => x.IsExplored && x.AssignedTasks.Any(t => RobbersRobBuldings.Contains(t.Name))))
                {
                    robbers.Add(2);
                }
            }
            
            // Tomb Riders
            if (!IsEgyptMapEvent)
            {
                // Tomb raiders qualify through a cemetery or through any wonder.
                if (cells.Values.Any(x =>
                    x.IsExplored && 
                    x.AssignedTasks.Any(t => TombRidersRobBuldings.Contains(t.Name) || t.IsWonder)))
                {
                    robbers.Add(3);
                }
            }

            return robbers;
        }

        public override void Step()
        {
            // Decremented before the bust roll, so catching the criminals on the first Step leaves
            // it at 0 and earns the reward in End.
            _turnsToReward--;
            
            // Random.Range(0, 101) yields 0–100, so a chance of 10 succeeds on 10 of 101 values. A
            // turn on which they are caught skips the robbery.
            if (Random.Range(0, 101) < _chanceToBeBusted)
            {
                _isBusted = true;
                return;
            }
            if (Random.Range(0, 101) < _crimeChance)
            {
                RobCell();
            }
        }

        public override bool IsEnded()
        {
            return _isBusted;
        }

        public override void End()
        {
            if (_turnsToReward >= 0) RewardAchieve("EVENT_DETECTIVE");
            UI.CreateDialog(this, LM.Get("task_despoiled_finished_header_text"), LM.Get("task_despoiled_finished_text"), "happy-4");
            UI.AddCloseButton();
            PlaySoundInQueue(EventSoundType.Positive, true);
            UI.ShowDialog();
        }

        private void RobCell()
        {
            Dictionary<string, CellContext> cells = GetCells();
            // A candidate cell must be explored, not yet robbed in this event, and accepted by the
            // current criminal's CellMatch predicate.
            List<string> robbableCells = cells.Values.Where(
                x => x.IsExplored && !_robberedCells.Contains(x.ID) && _currentCriminal.CellMatch(x)).Select(c => c.ID).ToList();
            if (robbableCells.Count == 0)
            {
                Debug.LogWarning("Failed to find cell for robbing :(");
                return;
            }
            // The ID is set before the repair cost check. If that check fails, the cell is not
            // added to _robberedCells and can be drawn again in a later robbery.
            _lastRobberedCellId = robbableCells.RandomElement();
            string robberedItemName = string.Empty, improvementId = string.Empty;
            RobberedItemType robberedItemType = RobberedItemType.Improvement;
            int repairTime = 0;
            // Besides the cost, GetRepairCost fills the item name, item type, improvement ID and
            // repair time through the ref parameters.
            Dictionary<string, float> repairCost = GetRepairCost(_lastRobberedCell, ref robberedItemName, ref robberedItemType, ref improvementId, ref repairTime);
            // Null comes from a city cell with no matching improvement. An empty result comes from
            // an independent Egypt cell or one with no strategic improvement above level 1.
            if (repairCost == null || repairCost.Count == 0)
            {
                Debug.LogWarning("Failed to find house for robbing :(");
                return;
            }
            _robberedCells.Add(_lastRobberedCellId);
            // The improvement ID decides which resource is lost. Wonder robberies leave it empty,
            // so they cost luxury.
            ResourceAmount resourceLost = GetResourceLost(improvementId, _lastRobberedCell);
            GC.ResourcesContext[resourceLost.ResourceId].Count -= resourceLost.Amount;
            string description = LM.Get("notification_despoiled_text", robberedItemName, resourceLost.Amount.ToString("0.#"), Consts.Resource.ResourceToIcon[resourceLost.ResourceId]);
            UI.AddNotification(this, "icon_despoiled", "menu_red", "OnRobberedNotificationClick", description);
            // Called directly so the camera moves to the robbed cell at once, not only when the
            // notification is clicked.
            OnRobberedNotificationClick();
            var template = new DespoiledTaskTemplate(repairCost, improvementId, robberedItemName, (int)robberedItemType, repairTime);
            // The callback hides and deactivates the new task and fades its icon in, but only when
            // the cell is explored.
            TaskTemplate.CreateTaskFrom(template, _lastRobberedCell, delegate(CellTask cellTask)
            {
                if (_lastRobberedCell.IsExplored)
                {
                    cellTask.Visible = false;
                    cellTask.Activated = false;
                    PlaySoundInQueue(EventSoundType.TaskNegative, true);
                    UI.FadeInTaskIcon(_lastRobberedCell, cellTask);
                }
            });
        }

        /// <summary>
        /// Places a raid task on a given cell, independent of the robbery rolls in Step. Wadi,
        /// river and sea landscapes are skipped, and so are cells that already hold a despoiled
        /// task.
        /// </summary>
        public void AddRobTask(CellContext cell, bool moveCamera = false, bool playNegativeSound = true, bool withNotification = false, bool byPlayer = false)
        {
            if (cell.CellLandscape.ID == "h_wadi" || cell.CellLandscape.ID == "h_river" || cell.CellLandscape.ID == "landscape_sea")
            {
                return;
            }
            
            if (cell.HasTask("task_despoile_name"))
            {
                return;
            }

            if (moveCamera && cell.IsExplored)
            {
                UI.MoveCameraTo(cell);
            }

            RaidDespoiledTaskTemplate template = new RaidDespoiledTaskTemplate(byPlayer);
            TaskTemplate.CreateTaskFrom(template, cell, delegate(CellTask cellTask)
            {
                if (cell.IsExplored)
                {
                    cellTask.Visible = false;
                    cellTask.Activated = false;
                    if (playNegativeSound)
                    {
                        PlaySoundInQueue(EventSoundType.TaskNegative, true);
                    }
                    UI.FadeInTaskIcon(cell, cellTask);
                }
            });

            if (withNotification)
            {
                // Only the latest raided cell is remembered, so an older raid notification moves
                // the camera to the newest one.
                _raidedCellId = cell.ID;
                UI.AddNotification(this, "icon_despoiled", "menu_red", "MoveToRaidedCell", LM.Get("notification_despoiled_raid"));
            }
        }

        public void MoveToRaidedCell()
        {
            if (string.IsNullOrEmpty(_raidedCellId))
            {
                return;
            }
            
            UI.MoveCameraTo(GC.FindCell(_raidedCellId));
        }

        public void OnRobberedNotificationClick()
        {
            // Uses the last robbed cell, so the notification of an earlier robbery also leads to
            // the most recent one.
            UI.MoveCameraTo(_lastRobberedCell);
        }

        private Dictionary<string, CellContext> GetCells()
        {
            // IsEgyptMapEvent decides which map's cells every search in this class goes through.
            return IsEgyptMapEvent ? GC.Egypt.Cells : GC.City.Cells;
        }

        /// <summary>
        /// Takes the improvement ID; any ID not listed, or an empty one, falls back to luxury.
        /// </summary>
        private ResourceAmount GetResourceLost(string buildName, CellContext cell)
        {
            string resource = "luxury";
            switch (buildName)
            {
                case "garden":
                case "field_grain":
                    resource = "food";
                    break;
                case "houses":
                case "field_flax":
                case "pasture":
                case "workshop":
                    resource = "production";
                    break;
            }

            // At least 10 is lost. For example, 200 food loses 60, while 20 food loses 10 rather
            // than 6.
            float lost = Mathf.Max(10, GC.ResourcesContext[resource].Count * ResourceLostModifier);

            return new ResourceAmount {ResourceId = resource, Amount = lost};
        }

        private Dictionary<string, float> GetRepairCost(CellContext cellContext, ref string robberedItemName,
            ref RobberedItemType robberedItemType, ref string improvementId, ref int repairTime)
        {
            // On the Egypt map every robbery targets a strategic improvement, whatever the
            // criminal's RobbingHouses list holds.
            if (IsEgyptMapEvent)
            {
                robberedItemType = RobberedItemType.StrategicResource;
                robberedItemName = LM.Get("ability_despoiled_repair_target_egypt_text");
                return GetRepairCostForEgyptImprovements(cellContext, ref repairTime, ref improvementId);
            }
            
            // Matched by fresco ID; a tomb-raider cell with only a cemetery falls through to
            // the improvement path below.
            if (_currentCriminal.FrescoId == "criminal_tomb_raiders")
            {
                if (cellContext.AssignedTasks.Any(t => t.IsWonder))
                {
                    robberedItemType = RobberedItemType.Tomb;
                    List<CellTaskContext> wondersInCell = cellContext.AssignedTasks.Where(x => x.IsWonder).ToList();
                    CellTaskContext wonderToRob = PickWonderToRob(wondersInCell);
                    robberedItemName = LM.Get(string.Format("wonder_title_{0}", wonderToRob.Name));
                    // The wonder's full duration becomes the repair time, while its cost is scaled
                    // down by WonderCostModifier.
                    repairTime = GC.DefaultWonders[wonderToRob.Name].Duration;
                    return GetRepairCostForWonder(wonderToRob);
                }
            }
            
            
            // For tomb raiders, RobbingHouses lists only the cemetery.
            List<CellTaskContext> improvementsInCell = cellContext.AssignedTasks.Where(
                    x => x.IsImprovement && _currentCriminal.RobbingHouses.Contains(x.Name))
                .ToList();
            if (improvementsInCell.Count == 0)
            {
                return null;
            }
            robberedItemType = RobberedItemType.Improvement;
            CellTaskContext improvementToRob = PickImprovementToRob(improvementsInCell);
            robberedItemName = LM.Get(string.Format("ability_{0}_name", improvementToRob.Name));
            improvementId = improvementToRob.Name;
            repairTime = GC.Improvements[improvementToRob.Name].Duration;
            return GetRepairCostForImprovement(improvementToRob);
        }
        
        /// <summary>
        /// Picks the improvement with the largest total cost times duration. For example, a cost of
        /// 30+20 over 4 turns (200) beats a cost of 100 over 1 turn (100). On a tie the earlier
        /// entry wins because the comparison is strict, and the random starting pick survives only
        /// if every score is 0 or less.
        /// </summary>
        private CellTaskContext PickImprovementToRob(List<CellTaskContext> cellTasks)
        {
            CellTaskContext tempCellTask = cellTasks.RandomElement();
            float maxRobIndex = 0f;
            foreach (CellTaskContext cellTask in cellTasks)
            {
                Improvement improvement = GC.Improvements[cellTask.Name];
                float robIndex = improvement.Cost.Sum(c => c.Amount) * improvement.Duration;
                if (robIndex > maxRobIndex)
                {
                    maxRobIndex = robIndex;
                    tempCellTask = cellTask;
                }
            }
            return tempCellTask;
        }
        /// <summary>
        /// Same scoring as PickImprovementToRob, applied to wonder definitions.
        /// </summary>
        private CellTaskContext PickWonderToRob(List<CellTaskContext> cellTasks)
        {
            CellTaskContext tempCellTask = cellTasks.RandomElement();
            float maxRobIndex = 0f;
            foreach (CellTaskContext cellTask in cellTasks)
            {
                Wonder wonder = GC.DefaultWonders[cellTask.Name];
                float robIndex = wonder.Cost.Sum(c => c.Amount) * wonder.Duration;
                if (robIndex > maxRobIndex)
                {
                    maxRobIndex = robIndex;
                    tempCellTask = cellTask;
                }
            }
            return tempCellTask;
        }

        private Dictionary<string, float> GetRepairCostForEgyptImprovements(CellContext cell, ref int repairTime,
            ref string improvementId)
        {
            Dictionary<string, float> dictionary = new Dictionary<string, float>();
            // A cell under an independent society is not robbed: the empty result makes RobCell
            // give up.
            if (cell.HasSociety && cell.SocietyContext.ControlType.Equals(SocietyControlType.Independent))
            {
                return dictionary;
            }

            // Only the first strategic improvement above level 1 is used.
            var strommax = cell.StrategicImprovements.FirstOrDefault(x => x.Level > 1);
            if (strommax != null)
            {
                repairTime = strommax.Duration;
                improvementId = strommax.Id;
            }
            else
            {
                Debug.LogWarning("Failed to find improvement for egypt cell");
                // A repair time is set even here, but the empty cost makes RobCell abandon the
                // robbery.
                repairTime = 5;
                return dictionary;
            }
            
            Dictionary<string, float> cost = strommax.Cost;
            foreach (KeyValuePair<string, float> current in cost)
            {
                if (!dictionary.ContainsKey(current.Key))
                {
                    dictionary.Add(current.Key, 0f);
                }
                // For example, a cost of 40 in one resource gives a repair cost of 10.
                dictionary[current.Key] += current.Value * ImprovementEgyptCostModifier;
            }
            return dictionary;
        }

        private Dictionary<string, float> GetRepairCostForImprovement(CellTaskContext cellTask)
        {
            Dictionary<string, float> dictionary = new Dictionary<string, float>();
            Improvement improvement = GC.Improvements[cellTask.Name];
            // Each ResourceId may appear only once in Cost, since Dictionary.Add throws on a
            // repeated key. A cost of 30 becomes 15.
            for (int i = 0; i < improvement.Cost.Length; i++)
            {
                ResourceAmount resourceAmount = improvement.Cost[i];
                dictionary.Add(resourceAmount.ResourceId, resourceAmount.Amount * ImprovementCostModifier);
            }
            return dictionary;
        }
        
        private Dictionary<string, float> GetRepairCostForWonder(CellTaskContext cellTask)
        {
            Dictionary<string, float> dictionary = new Dictionary<string, float>();
            Wonder wonder = GC.DefaultWonders[cellTask.Name];
            // Same rule for wonders at a quarter, so a cost of 80 becomes 20.
            for (int i = 0; i < wonder.Cost.Length; i++)
            {
                ResourceAmount resourceAmount = wonder.Cost[i];
                dictionary.Add(resourceAmount.ResourceId, resourceAmount.Amount * WonderCostModifier);
            }
            return dictionary;
        }

        public void ShowEvent()
        {
            UI.CreateDialog(this, LM.Get(_currentCriminal.NameId), GetDialogDescription(), _currentCriminal.FrescoId);
            // Buttons are locked and retitled by the index they were added in: 0 is Investigate
            // and 1 is Beware.
            UI.AddButton2(LM.Get("random_event_criminal_button_investigate_text"),
                GetInvestigateButtonTooltip(), delegate
                {
                    // Each press raises the bust chance by 5, capped at 100, pays the current food
                    // cost and then raises that cost by one. For example, starting at cost 3,
                    // three presses cost 3+4+5 food and take the chance from 10 to 25.
                    _chanceToBeBusted += CatchRobbersBonus;
                    if (_chanceToBeBusted > 100)
                        _chanceToBeBusted = 100;
                    GC.ResourcesContext["food"].Count -= _currentFoodExpensions;
                    _currentFoodExpensions++;
                    UI.SetTextForShownDialog(GetDialogDescription());
                    // Text, lock state and tooltip are refreshed so the open dialog shows the new
                    // chance and price.
                    UI.SetButtonLocked(0, !CanInvestigate());
                    UI.SetButtonTooltip(0, GetInvestigateButtonTooltip());
                }, false, () => !CanInvestigate());
            UI.AddButton2(LM.Get("random_event_criminal_button_beware_text"),
                GetBewareButtonTooltip(), delegate
                {
                    // Each press lowers the crime chance by 3, down to no less than 0, then pays
                    // the production cost, which afterwards rises by one.
                    _crimeChance -= ReduceCrimeChanceBonus;
                    if (_crimeChance < 0)
                        _crimeChance = 0;
                    GC.ResourcesContext["production"].Count -= _currentProductExpensions;
                    _currentProductExpensions++;
                    UI.SetTextForShownDialog(GetDialogDescription());
                    UI.SetButtonLocked(1, !CanBeware());
                    UI.SetButtonTooltip(1, GetBewareButtonTooltip());
                }, false, () => !CanBeware());
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        private string GetInvestigateButtonTooltip()
        {
            return LM.Get("random_event_criminal_tooltip_investigate_text", CatchRobbersBonus, _currentFoodExpensions);
        }

        private string GetBewareButtonTooltip()
        {
            return LM.Get("random_event_criminal_tooltip_beware_text", ReduceCrimeChanceBonus, _currentProductExpensions);
        }

        private bool CanBeware()
        {
            // Beware stays available while production covers the next cost and there is still
            // crime chance to remove.
            return GC.ResourcesContext["production"].Count - _currentProductExpensions >= 0 && _crimeChance > 0;
        }

        private bool CanInvestigate()
        {
            // Investigate locks once food can't cover the next cost or the bust chance reaches 99.
            return GC.ResourcesContext["food"].Count - _currentFoodExpensions >= 0 && _chanceToBeBusted < 99;
        }

        private string GetDialogDescription()
        {
            return LM.Get("random_event_criminal_description_text", LM.Get(_currentCriminal.DialogTextId), _crimeChance,
                _chanceToBeBusted);
        }

        /// <summary>
        /// Bandits, robbers and tomb raiders accept only cells with no society.
        /// </summary>
        private static bool BanditsTarget(CellContext cell)
        {
            return cell.AssignedTasks.Any(x => BanditsRobBuldings.Contains(x.Name)) && !cell.HasSociety;
        }
        
        private static bool BanditsNetTarget(CellContext cell)
        {
            // The bandit net accepts a society cell only when its control type is not Independent,
            // the same test GetRepairCostForEgyptImprovements applies.
            return BanditNetTargetCells.Contains(cell.ID) &&
                   cell.GetStrategicImprovementsLevel() > 1 &&
                   (!cell.HasSociety || 
                    (!cell.SocietyContext.ControlType.Equals(SocietyControlType.Independent)));
        }

        private static bool RobersTarget(CellContext cell)
        {
            return cell.AssignedTasks.Any(x => RobbersRobBuldings.Contains(x.Name)) && !cell.HasSociety;
        }
        
        private static bool TombRidersTarget(CellContext cell)
        {
            return cell.AssignedTasks.Any(x => TombRidersRobBuldings.Contains(x.Name) || x.IsWonder) && !cell.HasSociety;
        }

        /// <summary>
        /// FrescoId is both the dialog picture and the tag GetRepairCost uses to recognise tomb
        /// raiders. RobbingHouses holds task names, or cell IDs for the bandit net.
        /// </summary>
        private class Criminal
        {
            public string NameId;
            public string FrescoId;
            public string DialogTextId;
            public Func<CellContext, bool> CellMatch;
            public List<string> RobbingHouses;

            public Criminal(string nameId, string frescoId, string dialogTextId, Func<CellContext, bool> cellMatch,
                List<string> robbingHouses)
            {
                NameId = nameId;
                FrescoId = frescoId;
                DialogTextId = dialogTextId;
                CellMatch = cellMatch;
                RobbingHouses = robbingHouses;
            }
        }
    }
}
