/*
 * Runs the fire on CurrentCell once per turn and never ends by itself; it goes idle when
 * CurrentCell is null or its fire task is gone. Each turn it rolls, in order, for a worker death,
 * damage, spreading and extinguishing, and the first roll that succeeds blocks the rest. Damage
 * may clear thickets. It also either ruins the last improvement through RandomFireRuinsCreated or,
 * if a ruin already stands, removes the improvement together with its ruin and repair tasks.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Pожар: выполняется каждый шаг, пока CurrentCell != null и в ней есть задача "task_fire_name".
    /// - случайная вероятность гибели рабочего
    /// - случайная вероятность разрушений (заросли или последнее сооружение, запускает RandomFireRuinsCreated)
    /// - случайная вероятность распространения пожара в соседние клетки, запускает RandomFirePropagated
    /// - случайная вероятность затушить пожар
    /// </summary> 
    public class RandomFireExecute : GameEvent
    {
        public override void Begin()
        {
            // Flags the turn the event was assigned, so the first Step does nothing.
            _assignedTurn = true;
        }

        public override bool IsEnded()
        {
            return false;
        }

        private bool _assignedTurn = false;
        public override void Step()
        {
            if (_assignedTurn)
            {
                _assignedTurn = false;
                return;
            }

            if (CurrentCell == null)
                return;

            if(!CurrentCell.HasTask("task_fire_name"))
            {
                // Clearing CurrentCell makes later steps return at once until a new cell is
                // assigned.
                CurrentCell = null;
                return;
            }

            int r = 0;
			bool need = true;
			
			// r is still 0 here, so this only asks whether the cell has any workers.
			if (CurrentCell.WorkersCount > r) // гибель рабочего
            {
                // The roll covers 0 to 100 inclusive. A chance of 10 succeeds for r 0 through 10,
                // that is 11 times in 101.
                r = Random.Range(0, 101);
                if (FireTaskTemplate.ChanceKillWorker >= r)
                {
					need = false;
                    CurrentCell.InvokeKilled(null);
                    CurrentCell.RemoveWorker();
                    GC.KillWorker();
                    UserInterfaceProvider.AddNotification(CurrentCell, "icon_egyptian_man", "menu_red", string.Empty, LM.Get("task_fire_fight_worker_killed"), 1);
                }
            }

            r = Random.Range(0, 101); // разрушения
            if (need && FireTaskTemplate.ChanceDamage >= r)
            {
				need = false;
                // Thicket clearing and improvement damage can both happen on the same successful
                // roll.
                if (CurrentCell.CellLandType.ID == "e_thicket" || CurrentCell.CellLandType.ID == "e_wildgrove")
                {
                    var block = new ChangeLandEffect("icon_acacia", "menu_red", LM.Get("task_fire_fight_thickets_demolished"));
                    block.Initialize(new EffectParameters()
                    {
                        Source = new CellSource()
                        {
                            Cell = CurrentCell
                        },
                    });
                    block.Resolve();
                }

                CellTaskContext lastImp = CurrentCell.GetLastImprovement();
                // Improvements still under construction and cells with a wonder task are spared.
                if (lastImp != null && !CurrentCell.ImprovementInProgress() && CurrentCell.GetWonderTask() == null)
                {
                    string abilityName = Improvement.ToAbilityName(lastImp.Name);
                    string iconId = GC.AbilityAssets[abilityName].IconId;
                    var ruinedTask = CurrentCell.AssignedTasks.FirstOrDefault(x => x.Name.EndsWith("_ruined"));
                    if (ruinedTask == null)
                    {
                        GC.Events["RandomFireRuinsCreated"].Set("ImprovementName", lastImp.Name);
                        GC.RunEvent("RandomFireRuinsCreated", CurrentCell);
                    }
                    else
                    {
                        var target = GC.Improvements[lastImp.Name];
                        var block = new CompoundEffect(
							new RemoveTaskEffect(lastImp.Name + "_ruined", (context, taskContext) =>
							{
								// Removing the ruin gives back the population limit of an
								// improvement whose limit modifier is positive.
								if (target.PopulationLimitModifier > 0)
								{
									GC.PopulationLimit += GC.GetTotalPopulationLimit(target);
								}
							}, true, string.Empty, string.Empty, "menu_gray", false),
							new RemoveTaskEffect("task_fix_ruined_improvement_name", null, true, string.Empty, string.Empty, "menu_gray", false),
							new RemoveImprovementEffect(target));
						block.Initialize(new EffectParameters()
						{
							Source = new CellSource()
							{
								Cell = CurrentCell
							},
						});
						block.Resolve();
						UserInterfaceProvider.AddNotification(CurrentCell, iconId, "menu_red", string.Empty, LM.Get("task_fire_fight_improvement_removed", LM.Get(abilityName)), 1);
                    }
                }
            }

            r = Random.Range(0, 101); // развитие
			if (need && FireTaskTemplate.ChancePropagation >= r)
            {
				need = false;
                // Spread targets are connected cells that are explored, society-free and not yet
                // burning, and that are either improved or thicket or wild grove.
                var arrayPossibleTemp = GC.GetConnectedCells(CurrentCell.ID, 1).Select(x => GC.FindCell(x.Key)).Where(x => x.IsExplored && !x.HasSociety && !x.HasTask("task_fire_name")).
                                      Where(x => x.HasAnyImprovement || x.CellLandType.ID == "e_thicket" || x.CellLandType.ID == "e_wildgrove").
                                      ToArray();
				if (arrayPossibleTemp.Length > 0)
				{
				    CellContext selectedCellTemp = arrayPossibleTemp.RandomElement();
					GC.RunEvent("RandomFirePropagated", selectedCellTemp);
				}
			}
			
            r = Random.Range(0, 101); // тушение
			// A successful roll removes the fire and extinguish tasks. The next Step then finds no
			// fire and clears CurrentCell.
			if (need && FireTaskTemplate.ChanceDamping >= r)
			{
				var block = new CompoundEffect(
                    new SendNotificationEffect(LM.Get("task_fire_fight_completed"), "icon_fire", "menu_green"),
                    new RemoveTaskEffect("task_fire_name", (cell, taskContext) => { }),
                    new RemoveTaskEffect("task_extinguish_fire_name"));
				block.Initialize(new EffectParameters()
				{
					Source = new CellSource()
					{
						Cell = CurrentCell
					},
				});
				block.Resolve();
			}
		}
    }
}
