/*
 * Defines an endless negotiation task on a society cell that charges a fixed luxury upkeep every
 * turn. Each turn it also has a BreakPossibility percent chance of breaking the enemy union, and
 * it removes itself when the cell loses its society. The upkeep is priced once at construction and
 * saved with the state, so it does not follow later changes in threat or food cost.
 */
using UnityEngine;

public class BreakEnemyUnionTaskTemplate : TaskTemplateSource
{
    public const float BreakPossibility = 5f;
    public const string TaskName = "task_break_enemy_union_name";
    private float _breakUnionCost;

    public BreakEnemyUnionTaskTemplate()
    {
        _breakUnionCost = GetBreakUnionCost();
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((ctx, cell) =>
                LocalizationManager.Get("task_break_enemy_union_active_text",
                    LocalizationManager.Get("task_break_enemy_union_description", BreakPossibility.ToString("0.#"), _breakUnionCost)))
            .WithParameters(p =>
            {
                p.Endless = true;
                p.TaskEffect = true;
                p.CancelableWhenEmpty = true;
                p.TaskBackgroundId = "work_blue";
                p.TaskIconId = "icon_offering"; 
                p.WorkerAnimationId = "work_man_negotiation";
            })
            .AssignRule(p => { p.WorkerRequired = true; })
            .TriggeredAbility(p =>
            {
                p.Condition =  ctx => !ctx.HasSociety;
                p.Effect = () => new RemoveTaskEffect(TaskName);
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new AddResourceEffect(-_breakUnionCost, "luxury");
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            }).TriggeredAbility(p =>
            {
                // Random.value lies between 0 and 1, so with BreakPossibility 5 the union breaks
                // on roughly 5% of turns.
                p.Condition = ctx => Random.value <= BreakPossibility * 0.01f;
                p.Effect = () => new ActionOnResolveEffect(() =>
                {
                    SocietyController.Instance.BreakEnemyUnion(SocietyController.BreakUnionReason.BreakUnionTask);
                });
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            });
    }

    public static float GetBreakUnionCost()
    {
        // Cost is (5 + threat of the union leader's origin cell) times a tenth of the worker food
        // cost rounded up; e.g. threat 3 and food cost 12 give 8 * 2 = 16 luxury per turn. An
        // enemy union leader must exist when this runs.
        return (BreakPossibility +
                SocietyController.Instance.GetEnemyUnionLeader().GetSocietyOriginCell().ThreatLevel) *
               Mathf.CeilToInt(0.1f * GameContext.Current.WorkerFoodCost);
    }

    public override TaskTemplateSourceState GetState()
    {
        var state = new TaskTemplateSourceState(this);
        state.Variables["_breakUnionCost"] = _breakUnionCost;
        return state;
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Convert.ToSingle accepts whatever numeric type the saved value is read back as.
        _breakUnionCost = System.Convert.ToSingle(state.Variables["_breakUnionCost"]);
    }
}
