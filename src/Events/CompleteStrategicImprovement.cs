/*
 * Finishes the pending upgrade of a strategic improvement in the current cell. The first
 * improvement with UpgradeActivated is marked built, every improvement in the cell gains a level,
 * and an effect chosen by the improvement's Id is applied. Fortresses scale the cell's fortress
 * bonus, necropolises and some administrations raise decentralization, and resource development
 * raises the cell's strategic-resource tasks. The rest change the prices of the cell's society
 * task, either additively or multiplicatively. The cell's resources are then recalculated and a
 * notification is posted whose button calls ShowTarget.
 */
using System.Linq;
using UnityEngine;

namespace Events {
    public class CompleteStrategicImprovement : GameEvent {
        public CompleteStrategicImprovement() {
        }

        public override void End() {
            var target = CurrentCell.StrategicImprovements.FirstOrDefault(x => x.UpgradeActivated);
            if (target != null) {
                // This is the level before the increment below; barracks use it as a flat bonus.
                var stLevel = target.Level;
                target.Builded = true;
                
                // Every improvement in the cell levels up, not only the completed one, so their
                // levels advance together.
                foreach (var m in CurrentCell.StrategicImprovements) {
                    m.Level++;
                }

                if (target.Id == "fortress") {
                    // Each fortress multiplies the factor by one minus its percent, so a first
                    // bonus value of 20 turns 1.0 into 0.8.
                    CurrentCell.BonusFromFortress = CurrentCell.BonusFromFortress * (1 - 0.01f * target.Bonus.First().Value);
                    // Tooltips of the fortresses in every Egypt cell that has improvements are
                    // refreshed after the change.
                    var cellsWithFortresses = GameContext.Current.Egypt.Cells.Values.
                        Where(c => c.StrategicImprovements.Any()).
                        ToList();
                    foreach (var cell in cellsWithFortresses) {
                        var fortress = cell.StrategicImprovements.FirstOrDefault(x => x.Id == "fortress");
                        fortress?.UpdateTooltip();
                    }
                } else if (target.Id == "necropolis") {
                    GC.AddToDecentralization(target.Bonus.First().Value);
                    target.UpdateTooltip();
                } else if (target.Id == "resource_development") {
                    if (CurrentCell.ID == "ED03")
                    {
                        GC.Events["globals"].Set("StrategicResourceDeveloped", true);
                    }
                    var tasks = CurrentCell.AssignedTasks.Where(x => x.IsStrategicResource).ToArray();
                    for (var i = 0; i < tasks.Length; i++) {
                        tasks[i].DevelopmentLevel++;
                    }
                    target.UpdateTooltip();
                } else if (target.Id == "temples" || target.Id == "administration" || target.Id == "barracks") {
                    var mainTask = CurrentCell.FindTask(CreateSocietyTaskTemplate.TaskName);
                    if (mainTask != null) {
                        // This branch is additive: each bonus adds value * percent + bonus. With
                        // value 2 and an upgrade Percent of 50, percent is 1.5 and 3 is added, and
                        // barracks at a previous level of 1 add 4.
                        var bonus = 0;
                        if (target.Id == "barracks") {
                            bonus = stLevel;
                        }
                        var percent = 1f;
                        // Administration ignores any upgrade and keeps percent at 1.
                        if (target.Id != "administration") {
                            var upgrade =
                                CurrentCell.StrategicImprovementUpgrades.FirstOrDefault(x => x.StrategicImprovementId == target.Id);
                            if (upgrade != null) {
                                percent = 1 + 0.01f * upgrade.Percent;
                            }
                        }
                        foreach (var pair in target.Bonus) {
                            if (!mainTask.PriceModifiers.ContainsKey(pair.Key)) {
                                mainTask.PriceModifiers.Add(pair.Key, new TaskPriceModifiers());
                            }
                            mainTask.PriceModifiers[pair.Key].AddModifier += pair.Value * percent + bonus;
                            // The modifier and the current price are both changed, so they move by
                            // the same amount.
                            mainTask.Prices[pair.Key] += pair.Value * percent + bonus;
                        }
                        // Productivity is recomputed from the new prices using the cell's worker
                        // count.
                        mainTask.UpdateProductivity(CurrentCell.WorkersCount);
                    }
                    if (target.Id == "administration" && GC.Techs["tech_hereditary_bureaucracy"].Explored)
                    {
                        GC.AddToDecentralization(1f);
                    }
                    if (target.Id == "temples" && CurrentCell.ID == "ED03")
                    {
                        GC.RunEvent("HistoryHeliopolisTemple");
                    }
                } else {
                    // This branch is multiplicative and covers every other Id: a bonus of 10 with
                    // percent 1 multiplies the modifier and the price by 1.1.
                    var mainTask = CurrentCell.FindTask(CreateSocietyTaskTemplate.TaskName);
                    if (mainTask != null) {
                        var percent = 1f;
                        var upgrade =
                            CurrentCell.StrategicImprovementUpgrades.FirstOrDefault(x => x.StrategicImprovementId == target.Id);
                        if (upgrade != null) {
                            percent = 1 + 0.01f * upgrade.Percent;
                        }
                        foreach (var pair in target.Bonus) {
                            if (!mainTask.PriceModifiers.ContainsKey(pair.Key)) {
                                mainTask.PriceModifiers.Add(pair.Key, new TaskPriceModifiers());
                            }
                            mainTask.PriceModifiers[pair.Key].MultiplyModifier *= 1 + 0.01f * pair.Value * percent;
                            mainTask.Prices[pair.Key] *= 1 + 0.01f * pair.Value * percent;
                        }
                        mainTask.UpdateProductivity(CurrentCell.WorkersCount);
                    }
                }
                // Settlements pass through the multiplicative branch above before they raise the
                // population limit.
                if (target.Id == "settlements") {
                    GC.PopulationLimit++;
                }
                // Resources are recalculated after all price changes so that the cell reflects
                // them.
                CurrentCell.SocietyContext.UpdateCellResources(CurrentCell);
                UI.AddNotification(this, target.IconId, "menu_green",  "ShowTarget", 
                    LM.Get("ui_strategic_improvement_completed", target.Name), true);
            }
        }

        public void ShowTarget() {
            UI.MoveCameraTo(CurrentCell, 1, null);
        }
    }
}
