/*
 * Defines the endless attack task a mummy cell gets when the player launches an attack. Each turn,
 * while the army pool covers the per-turn loss, it lowers the cell's mummy count. It removes
 * itself with a red notification when the army falls short, or quietly once no mummies remain. The
 * cell given at construction feeds the kill and loss numbers; it is saved by ID and looked up
 * again in SetState. For a positive mummy count, the first two triggered abilities have opposite
 * conditions, so exactly one of them fires each turn.
 */
using System;
using UnityEngine;

public class MummyAttackTaskTemplate : TaskTemplateSource
{
    public const string TaskName = "task_mummy_attack_name";
    private CellContext _cell;

    /// <summary>
    /// Raises a zero or negative NPC count to one; the removed rule sets it back to zero on cells
    /// without a society.
    /// </summary>
    public MummyAttackTaskTemplate(CellContext cell)
    {
        _cell = cell;
        if (_cell.NpcAmount <= 0)
        {
            _cell.NpcAmount = 1;
        }
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name(TaskName)
            .DynamicText((ctx, cell) =>
            {
                return
                    LocalizationManager.Get("task_mummy_ability_attack_active",
                    MummyTaskTemplate.GetMummyKillPerTurn(_cell.MummiesCount), MummyTaskTemplate.GetArmyLostsPerTurn(_cell.MummiesCount)) +
                    LocalizationManager.Get("task_mummy_bonus");
            })
            .WithParameters(p =>
            {
                p.TaskEffect = true;
                p.CancelableWhenEmpty = true;
                p.Endless = true;
                p.TaskIconId = "icon_bow";
                p.TaskBackgroundId = "work_red";
                p.WorkerAnimationId = "work_man_hunting";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = true;
            })
            .RemovedRule(p =>
            {
                p.Effect = () => new ActionOnResolveEffect(ctx =>
                {
                    if (!ctx.HasSociety)
                    {
                        ctx.NpcAmount = 0;
                    }
                });
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Уничтожаем мумий";
                p.Condition = ctx =>
                {
                    // Runs only while mummies remain and the army pool holds at least the per-turn
                    // loss. For example, 37 mummies need 4 army.
                    return ctx.MummiesCount > 0 && GameContext.Current.ResourcesContext["army"]
                               .Count >= MummyTaskTemplate.GetArmyLostsPerTurn(_cell.MummiesCount);
                };
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(ctx =>
                    {
                        // The kill amount is computed from the constructor's cell before the
                        // subtraction, then taken from the context cell.
                        var lastCount = _cell.MummiesCount;
                        ctx.MummiesCount -= MummyTaskTemplate.GetMummyKillPerTurn(lastCount);

                        // The last kill is recorded only when the count lands exactly on zero
                        // after the subtraction.
                        if (ctx.MummiesCount == 0)
                        {
                            Global.GlobalsEvent.LastMummyKilledTurn = GameContext.Current.Turn;
                            Global.GlobalsEvent.LastMummyKilledCell = ctx.ID;
                        }
                    });
                };
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Отмена задачи если армии не достаточно";
                p.Condition = ctx =>
                {
                    return ctx.MummiesCount > 0 && GameContext.Current.ResourcesContext["army"]
                               .Count < MummyTaskTemplate.GetArmyLostsPerTurn(_cell.MummiesCount);
                };
                // Fires on the opposite army condition to the attack ability. It removes the task
                // with a red notification that uses the mummy icon for the current count.
                p.Effect = () => new RemoveTaskEffect(TaskName, null, true,
                    LocalizationManager.Get("task_mummy_not_enough_army_notification"),
                    Global.GetMummyIcon(_cell.MummiesCount), 
                    "menu_red",
                    true);
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Отмена задачи если все мумии убиты";
                p.Condition = ctx =>
                {
                    return ctx.MummiesCount <= 0;
                };
                p.Effect = () => new RemoveTaskEffect(TaskName, null, true,
                    string.Empty,
                    string.Empty,
                    "menu_gray",
                    false);
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            });
    }


    public override TaskTemplateSourceState GetState()
    {
        // Only the cell ID is stored; SetState resolves it back to a CellContext through the
        // current game context.
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                [nameof(_cell)] = _cell.ID,
            },
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _cell =  GameContext.Current.GetCell((string) state.Variables[nameof(_cell)]);
    }
}
