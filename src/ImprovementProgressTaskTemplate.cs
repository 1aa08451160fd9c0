/*
 * Builds the task for an improvement under construction, which needs a worker and cannot be
 * cancelled when empty. On assignment it applies price modifiers under this task's name, scoped
 * with the "cells" list and built from the resource list given to the constructor. Its second
 * triggered ability runs CompleteImprovementEffect for the improvement. The improvement id and the
 * resource list are saved and restored.
 */
using System.Collections.Generic;
using System.Linq;

public class ImprovementProgressTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_improvement_progress_name";

    private Improvement _improvement;
    private List<string> _resources;

    public ImprovementProgressTaskTemplate(Improvement improvement, List<string> resources)
    {
        _improvement = improvement;
        _resources = resources;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .AssignRule(p =>
            {
                p.WorkerRequired = true;
            })
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.TaskBackgroundId = "work_gold";
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new ChangeModifierModifiersEffect(TaskName, GetResourceModifiers(),
                    new List<string>() { "cells" });
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new CompleteImprovementEffect(_improvement);
            });
    }

    private Dictionary<string, TaskPriceModifiers> GetResourceModifiers()
    {
        // Each listed resource maps to a multiplier of zero, so ["wood", "stone"] gives two
        // entries, both at 0. A duplicate name makes Dictionary.Add throw.
        var mod = new Dictionary<string, TaskPriceModifiers>(_resources.Count);
        foreach (var resource in _resources)
        {
            mod.Add(resource, new TaskPriceModifiers() { MultiplyModifier = 0f });
        }

        return mod;
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
            { Variables = { ["_improvement"] = _improvement.Id, ["_resources"] = _resources } };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _improvement = GameContext.Current.Improvements[(string)state.Variables["_improvement"]];
        _resources = (List<string>)state.Variables["_resources"];
    }
}
