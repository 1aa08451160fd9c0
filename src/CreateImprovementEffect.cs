/*
 * Starts construction of an improvement on the source cell as a progress task, or finishes it at
 * once through CompleteImprovementEffect when instant building is enabled. A progress task that is
 * currently the cell's active task is cancelled first. The new task's prices are the negated,
 * modified costs. Its text is rebuilt on demand from the discounted cost and the remaining time.
 */
using System.Collections.Generic;
using System.Linq;

public class CreateImprovementEffect : Effect {
    private readonly Improvement _improvement;

    public CreateImprovementEffect(Improvement improvement) {
        _improvement = improvement;
    }

    protected override void ResolveEffect() {
        if (Global.InstantBuildingModeEnabled) {
            var effect = new CompleteImprovementEffect(_improvement);
            effect.Initialize(new EffectParameters() { Source = Source });
            effect.Resolve();
            return;
        }
        string abilityName = Improvement.ToAbilityName(_improvement.Id);
        // The IDs of every cost resource, passed to the template as the resources the task
        // requests.
        List<string> requestedResources = _improvement.Cost.Select(c => c.ResourceId).ToList();
        if (Source.Cell.HasTask(ImprovementProgressTaskTemplate.TaskName) && Source.Cell.ActiveTask.Name == ImprovementProgressTaskTemplate.TaskName) {
            Source.Cell.CancelTask(Source.Cell.ActiveTask, false, true);
        }
        ImprovementProgressTaskTemplate taskTemplate = new ImprovementProgressTaskTemplate(_improvement, requestedResources);
        TaskTemplate.CreateTaskFrom(taskTemplate, Source.Cell, (CellTask task) => {
            task.Capacity = 1;
            task.Complexity = _improvement.Duration;
            task.TaskIconId = GameContext.Current.AbilityAssets[abilityName].IconId;
            task.WorkerAnimationId = _improvement.ProgressAnimationId;
            if (_improvement.ProgressAnimationId == "work_man_building") {
                task.WorkerBackgroundId = "district_builder";
            }
            task.TaskEffect = true;
            task.TargetImprovementId = _improvement.Id;
            task.DynamicText = (taskContext, cellContext) => {
                // Computed each time the text is requested, so it tracks progress: complexity 5
                // with progress 2 shows 3.
                int remainingTime = (task.Complexity - task.Progress);
                // Only the first one or two cost entries are shown. Each amount is scaled by the
                // discount and formatted with at most one decimal, so 10 times 0.85 shows 8.5 and
                // 10 times 0.8 shows 8.
                string costString = _improvement.Cost.Length == 1 ? LocalizationManager.Get("improvement_cost_one", (_improvement.Cost[0].Amount * GameContext.Current.ImprovementCostDiscount).ToString("0.#"),
                    Consts.Resource.ResourceToIcon[_improvement.Cost[0].ResourceId]) :
                    LocalizationManager.Get("improvement_cost_two", (_improvement.Cost[0].Amount * GameContext.Current.ImprovementCostDiscount).ToString("0.#"),
                    Consts.Resource.ResourceToIcon[_improvement.Cost[0].ResourceId],
                    (_improvement.Cost[1].Amount * GameContext.Current.ImprovementCostDiscount).ToString("0.#"),
                    Consts.Resource.ResourceToIcon[_improvement.Cost[1].ResourceId]);
                return LocalizationManager.Get("task_improvement_progress_text", LocalizationManager.Get(abilityName), costString, remainingTime);
            };
            task.SourceTypeId = "building";
            foreach (ResourceAmount resourceAmount in _improvement.Cost) {
                var modifiers = GameContext.Current.GetImprovementModifiers(_improvement.Id).GetResourceModifierFor(resourceAmount.ResourceId, ImprovementModifiersType.Cost);
                // Costs are stored negative: amount 10, add modifier 2 and multiply modifier 0.5
                // give a price of -6.
                task.Prices.Add(resourceAmount.ResourceId, -1 * (resourceAmount.Amount + modifiers.AddModifier) * modifiers.MultiplyModifier);
            }
        });
    }
}
