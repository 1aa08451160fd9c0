/*
 * Builds the template for a wonder under construction on a cell. It needs a worker, and its text
 * shows the title, the discounted cost and the turns left. Four triggered abilities run from it.
 * The first shows the wonder's infrastructure map object while progress is zero. The second sets a
 * zero price multiplier for each listed resource, tagged "cells". The third links the task to the
 * matching WonderQuest when it is assigned. The fourth cancels a ruined task and removes
 * task_create_wonder. The removal callback sends the finished wonder to the sandbox list, to a
 * quest, or straight to CompleteWonderEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Events;


public class WonderInProgressTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_wonder_progress_name";

    private Wonder _wonder;
    /// <summary>
    /// Resource ids that each get a zero MultiplyModifier. The list is saved with the state.
    /// </summary>
    private List<string> _resources;

    public WonderInProgressTaskTemplate(Wonder wonder, List<string> resources)
    {
        _wonder = wonder;
        _resources = resources;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name(TaskName)
            .DynamicText(delegate (CellTaskContext taskContext, CellContext cellContext)
            {
				List<ResourceAmount> costs = _wonder.GetCost();
                string title_ending = LocalizationManager.Get(Global.GetWonderTitleId(_wonder.Id));
				// Turns left come from the remaining complexity over DurationModifier. Complexity
				// 12, Progress 4 and modifier 2 give 4 turns. The cost line below still shows the
				// wonder's full GetDuration.
				var duration = Mathf.CeilToInt((taskContext.Complexity - taskContext.Progress) / taskContext.DurationModifier);
                string cost = LocalizationManager.Get("wonder_cost_text", 
						(costs.First(x => x.ResourceId == "production").Amount * GameContext.Current.WonderCostDiscount).ToString("0.#"), 
						(costs.First(x => x.ResourceId == "luxury").Amount * GameContext.Current.WonderCostDiscount).ToString("0.#"), 
						_wonder.GetDuration());

				return LocalizationManager.Get("task_wonder_progress_name_text", title_ending, cost, duration);
            })
            .AssignRule(delegate (TaskAssignRule.Parameters p)
                {
                    p.WorkerRequired = true;
                })
            .WithParameters(delegate (TaskParameters p)
                {
                    p.CancelableWhenEmpty = false;
                    p.TaskBackgroundId = "work_gold";
					p.WorkerBackgroundId = "district_builder";
					p.WorkerAnimationId = "work_man_tomb_builder";
                })
            .TriggeredAbility(delegate (TriggeredAbilityParameters p)
                {
                    p.Text = "Build tombs for pyramid";
                    p.Condition = delegate (CellContext context)
                    {
                        var taskContext = context.FindTask(TaskName);
                        // True only before any progress, so the map object is shown at the start
                        // of construction.
                        return taskContext.Progress == 0;
                    };
                    p.Effect = () => new ShowMapObjectEffect(_wonder.InfrastructureId, false, false, false);
                    p.AddTimingRule(new DefaultExpiredEveryTurn());
                })
            .TriggeredAbility(delegate (TriggeredAbilityParameters p) // project cost depend on the neighborhood
                {
                    // A new modifier dictionary is built each time the effect is created.
                    p.Effect = () => new ChangeModifierModifiersEffect(TaskName, GetResourceModifiers(), new List<string> { "cells" });
                    p.AddTimingRule(new DefaultExpiredOnAssign());
                })
            .TriggeredAbility(delegate (TriggeredAbilityParameters p)
                {
                    p.Effect = () => new ActionOnResolveEffect(delegate (CellContext cell)
                    {
                        var taskContext = cell.FindTask(WonderInProgressTaskTemplate.TaskName);

                        WonderQuest wonderQuest;

                        // The quest is chosen by wonder id: great_enclosure uses
                        // KhasekhemwyProject, and Sneferu houses use SnofruPlaces. Other wonders
                        // use Global.InProgressWonderQuestId and return quietly when it is empty.
                        if (_wonder.Id == "great_enclosure") {
                            wonderQuest = (Events.WonderQuest)GameContext.Current.Events["KhasekhemwyProject"];
						} else if (_wonder.Id.StartsWith("Sneferu_House_")) {
							wonderQuest = (Events.WonderQuest)GameContext.Current.Events["SnofruPlaces"];
                        } else {
							if (string.IsNullOrEmpty(Global.InProgressWonderQuestId)) {
								return;
							}

							wonderQuest = GameContext.Current.Events[Global.InProgressWonderQuestId] as WonderQuest;
						}
						
						// The "as" cast gives null when the event is not a WonderQuest, but the
						// direct casts above throw instead.
						if (wonderQuest == null) {
							Debug.LogWarning("Event not found: " + Global.InProgressWonderQuestId);
							return;
						}
						
						// In sandbox games a quest is never linked, even when one was found.
						if (Global.GameParamSelected("company_sandbox")) {
							return;
						}

						// Lets the quest track the task of the wonder now being built.
						wonderQuest.CurrentWonderTask = taskContext.Task;
                    });
                    p.AddTimingRule(new DefaultExpiredOnAssign());
                })
            .TriggeredAbility(delegate (TriggeredAbilityParameters p)
                {
                    p.Effect = () =>
                    {
                        return new CompoundEffect(
                            new ActionOnResolveEffect(delegate (CellContext cell)
                            {
                                CellTaskContext content = cell.GetLastImprovement();

                                // X_ruined fix task cancel
                                if (content != null) {
                                    // The ruined task's name is the last improvement's name plus
                                    // "_ruined", so an improvement named farm would look for
                                    // farm_ruined.
                                    var ruinedTask = cell.FindTask(content.Name + "_ruined");
                                    if (ruinedTask != null) {
                                        cell.CancelTask(ruinedTask, false, true);
                                    }
                                }
                            }),
                            new RemoveTaskEffect("task_create_wonder", delegate (CellContext context, CellTaskContext taskContext)
                            {
								// The callback runs when task_create_wonder is removed. The
								// speed-up entry is always cleared first, and the mummy counter is
								// raised whenever mummy mode is on.
								Global.RemoveSpeedUpWonder(_wonder.Id);
                                if (Global.GameParamSelected("mode_mummy")) {
                                    Global.GlobalsEvent.TombsAndCemeteriesCounter++;
                                }

								// A sandbox game records the wonder and cell, runs
								// SandboxOnWonderCompleted and returns before any quest or trial
								// counter is touched.
								if (Global.GameParamSelected("company_sandbox")) {
									var globalsEvent = GameContext.Current.GetEvent<Globals>();
									globalsEvent.Sandbox_CompletedWonders.Add(new CompletedWonder() {
										WonderModelId = _wonder.ModelID.ToString(),
										CellId = context.ID,
									});
									GameContext.Current.RunEvent("SandboxOnWonderCompleted");
									return;
								}

                                WonderQuest wonderQuest = null;

                                if (_wonder.Id == "great_enclosure") {
                                    wonderQuest = (Events.WonderQuest)GameContext.Current.Events["KhasekhemwyProject"];
                                } else if (_wonder.Id.StartsWith("Sneferu_House_")) {
                                    wonderQuest = (Events.WonderQuest)GameContext.Current.Events["SnofruPlaces"];
                                    // Counts finished Sneferu houses on the trial event before the
                                    // quest completes them.
                                    var trialEvent = (Events.PyramidsAgeTrial)GameContext.Current.Events["PyramidsAgeTrial"];
                                    trialEvent.SneferuCompletedCount++;
                                } else {
									// With no quest running, the wonder completes on its own: a
									// CompleteWonderEffect sourced from this cell is queued
									// through EffectQueue.
									if (string.IsNullOrEmpty(Global.InProgressWonderQuestId)) {
										// complete wonder without quest
										var effect = new CompleteWonderEffect(_wonder, 1);
										effect.Initialize(new EffectParameters() {Source = new CellSource() {
											Cell = context,
										}});

										EffectQueue.Add(new GameEvent(), delegate { effect.Resolve(); });
										return;
									}

									wonderQuest = GameContext.Current.Events[Global.InProgressWonderQuestId] as WonderQuest;
								}

								if (wonderQuest == null) {
									Debug.LogError("Event not found: " + Global.InProgressWonderQuestId);
									return;
								}
								
								// Completing a pyramid for this quest also raises the trial's
								// pyramid count, before the quest itself completes.
								if (wonderQuest.ID == "ForthDynastyPyramids") {
									var trialEvent = (Events.PyramidsAgeTrial)GameContext.Current.Events["PyramidsAgeTrial"];
									trialEvent.PyramidCompletedCount++;
								}

                                // The quest finishes the wonder, with this cell as the source.
                                wonderQuest.CompleteCurrentWonderBase(new CellSource() { Cell = context });

                            }, true,
                            string.Empty, // desc
                            string.Empty, // details
                            "menu_gray", // bg
                            false) // progress bar
                        );
                    };
                })
        ;
    }

    /// <summary>
    /// Waits until MapObjectView.WonderAnimationActive is false, then calls the callback once.
    /// </summary>
    IEnumerator FadeOutWonder(Action callback)
    {
        yield return new WaitWhile(delegate
        {
            return MapObjectView.WonderAnimationActive;
        });
        callback();
    }

    /// <summary>
    /// Each listed resource gets a zero MultiplyModifier. A duplicate id in _resources makes
    /// Dictionary.Add throw an ArgumentException.
    /// </summary>
    private Dictionary<string, TaskPriceModifiers> GetResourceModifiers()
    {
        var result = new Dictionary<string, TaskPriceModifiers>(_resources.Count);
        foreach (var resource in _resources)
        {
            result.Add(resource, new TaskPriceModifiers() { MultiplyModifier = 0f });
        }
        return result;
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                { "_wonderId", _wonder.ModelID },
                { "_resources", _resources }
            }
        };

    }

    /// <summary>
    /// The wonder id must read back as a Guid string, and the resource list as a List of strings.
    /// </summary>
    public override void SetState(TaskTemplateSourceState state)
    {
        _wonder = (Wonder)Model.GetByID(new Guid((string)state.Variables["_wonderId"]));
        _resources = (List<string>)state.Variables["_resources"];
    }
}
