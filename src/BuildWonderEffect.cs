/*
 * Starts building a wonder on the source cell, by one of two paths. In instant-building mode it
 * completes the wonder at once through CompleteWonderEffect. It then removes the wonder-creation
 * task, and that removal's callback queues a delayed call that completes the current base of the
 * matching wonder quest. Otherwise it creates an in-progress wonder task whose complexity is the
 * wonder's duration and whose prices are the wonder's costs, negated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class BuildWonderEffect : Effect
{
    private readonly Wonder _wonder;

    public BuildWonderEffect(Wonder wonder)
    {
        _wonder = wonder;
    }

    /// <summary>
    /// Run through EffectQueue as a coroutine: it waits 3.2 seconds of scaled time before invoking
    /// the callback, so the quest completion comes after that pause.
    /// </summary>
    private System.Collections.IEnumerator FadeOutWonder(System.Action callback)
    {
		yield return new WaitForSeconds (3.2f);
        callback();
    }

    protected override void ResolveEffect()
    {
        // Completion runs before the task removal, so the wonder's bonus and visuals already exist
        // when the quest is told its current base is done.
        if (Global.InstantBuildingModeEnabled)
        {
            var completeEffect = new CompleteWonderEffect(_wonder);
            completeEffect.Initialize(new EffectParameters { Source = Source });
            completeEffect.Resolve();
                
            var removeEffect = new RemoveTaskEffect("task_create_wonder",
                ((context, taskContext) =>
                {
                    // Quest choice goes in this order: great_enclosure uses KhasekhemwyProject,
                    // any id starting with Sneferu_House_ uses SnofruPlaces, and anything else
                    // uses the id stored in Global.InProgressWonderQuestId. When none applies, no
                    // quest is notified.
                    if (_wonder.Id == "great_enclosure")
                    {
                        var quest = GameContext.Current.Events["KhasekhemwyProject"] as Events.WonderQuest;
						EffectQueue.Add(() => FadeOutWonder(() => {
	                        quest.CompleteCurrentWonderBase(this.Source);
	                    }) );
                    }
                    else if (_wonder.Id.StartsWith("Sneferu_House_"))
                    {
                        var quest = GameContext.Current.Events["SnofruPlaces"] as Events.WonderQuest;
                        EffectQueue.Add(() => FadeOutWonder(() => {
	                        quest.CompleteCurrentWonderBase(this.Source);
	                    }));
                    }
                    else if (!string.IsNullOrEmpty(Global.InProgressWonderQuestId))
                    {
                        var quest = GameContext.Current.Events[Global.InProgressWonderQuestId] as Events.WonderQuest;
                        // The as cast yields null when the stored event is not a WonderQuest; that
                        // case is logged and no completion is queued.
                        if (quest == null)
                        {
                            UnityEngine.Debug.LogError("Event not found: " + Global.InProgressWonderQuestId);
                            return;
                        }
						EffectQueue.Add(() => FadeOutWonder(() => {
                            quest.CompleteCurrentWonderBase(this.Source);
                        }) );
                    }
                }));
            removeEffect.Initialize(new EffectParameters { Source = Source });
            removeEffect.Resolve();
        }
        else
        {
            var cost = _wonder.GetCost();
            // Only the resource ids of the cost go to the template; the amounts are applied to the
            // task's prices below.
            var cultsCosts = cost.Select(c => c.ResourceId).ToList();
            var wonderInProgressTemplate = new WonderInProgressTaskTemplate(_wonder, cultsCosts);
            TaskTemplate.CreateTaskFrom<WonderInProgressTaskTemplate>(wonderInProgressTemplate, Source.Cell,
                task =>
                {
                    // Capacity 1 and TaskEffect mark this as a single-slot task that drives the
                    // wonder's build progress.
                    task.Capacity = 1;
                    task.Complexity = _wonder.GetDuration();
                    task.TaskIconId = GameContext.Current.AbilityAssets[_wonder.AbilityId].IconId;
                    task.TaskEffect = true;
                    task.SourceTypeId = "building";
                    task.TargetImprovementId = _wonder.Id;

                    foreach (var resourceAmount in cost)
                    {
                        // Costs are stored as negative prices so they drain stock, for example a
                        // cost of 50 stone becomes a price of -50.
                        task.Prices.Add(resourceAmount.ResourceId, -1f*resourceAmount.Amount);
                    }
                });
        }
    }
}
