/*
 * Defines the endless task that marks a mummy-infested cell. On assignment it locks the cell's
 * resources and applies a cost effect to all improvements. Once the mummy count reaches zero, a
 * triggered ability removes the task; the removed rule then unlocks the resources, resets the cost
 * effect and pays a random kill bonus with a notification. Its activated ability creates a
 * MummyAttackTaskTemplate task on the cell, and it is allowed only when the army pool covers the
 * per-turn loss. The bonus resource and amount are rolled once in the constructor and saved with
 * the cell ID, so a reloaded task pays the same reward.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MummyTaskTemplate : TaskTemplateSource
{
    public const string TaskName = "task_mummy_name";
    private CellContext _cell;

    private float _killBonusValue;
    private string _killBonusRes;

    /// <summary>
    /// Pool the kill bonus resource is drawn from. The chosen name also indexes ResourcesContext
    /// and ResourceToIcon when the bonus is paid.
    /// </summary>
    private static readonly string[] _resourceTypes =
        { "production", "authority", "luxury" };


    public MummyTaskTemplate(CellContext cell)
    {
        _cell = cell;

        // Random.Range with int arguments excludes the upper bound, so luxury gives 2 to 4 and the
        // other resources give 4 to 8. Cells outside a city then double the value, so 6 production
        // becomes 12.
        _killBonusRes = _resourceTypes.RandomElement();
        if(_killBonusRes == "luxury")
        {
            _killBonusValue = UnityEngine.Random.Range(2, 5);
        }
        else
        {
            _killBonusValue = UnityEngine.Random.Range(4, 9);
        }

        if (!cell.CityCell)
        {
            _killBonusValue *= 2;
        }
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name(TaskName)
            .DynamicText((ctx, cell) =>
            {
                return LocalizationManager.Get("task_mummy_description", cell.MummiesCount);
            })
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.TaskIconId = "icon_epidemic";
                p.TaskBackgroundId = "work_red";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .RemovedRule(p =>
            {
                p.Effect = () =>
                {
                    // Counterparts of the assign effects: it unlocks the resources and calls the
                    // cost effect with 1f instead of 0f. It then adds the kill bonus to the global
                    // resource pool and notifies the player.
                    var compoundEffect = new CompoundEffect
                    (
                        new UnlockCellResourcesEffect(),
                        new ChangeAllImprovementsCostEffect(1f, 1f),
                        new ActionOnResolveEffect(() =>
                        {
                            GameContext.Current.ResourcesContext[_killBonusRes].Count += _killBonusValue;
                            UserInterfaceProvider.AddNotification(_cell,
                                "icon_mummy_1",
                                "menu_green", string.Empty,
                                LocalizationManager.Get("task_mummy_killed_notification", _killBonusValue, Consts.Resource.ResourceToIcon[_killBonusRes]),
                                1,
                                true);
                        }));
                    return compoundEffect;
                };
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Отключаем работу ресурсов";
                p.Effect = () =>
                {
                    var compoundEffect = new CompoundEffect
                    (
                        new LockCellResourcesEffect(),
                        new ChangeAllImprovementsCostEffect(0f, 1f)
                    );
                    return compoundEffect;
                };
                p.AddTimingRule(new DefaultExpiredOnAssign());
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
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_attack_mummy_name";
                p.DynamicText = ctx =>
                {
                    return LocalizationManager.Get("task_mummy_ability_attack",
                               GetMummyKillPerTurn(_cell.MummiesCount), GetArmyLostsPerTurn(_cell.MummiesCount)) +
                           LocalizationManager.Get("task_mummy_bonus");
                };
                p.Condition = context =>
                {
                    // Uses the same army threshold the attack task checks each turn, computed from
                    // the current mummy count of the constructor's cell.
                    return GameContext.Current.ResourcesContext["army"].Count >= GetArmyLostsPerTurn(_cell.MummiesCount);
                };
                p.Effect = () => new ActionOnResolveEffect(ctx =>
                {
                    var taskTemplate = new MummyAttackTaskTemplate(ctx);
                    TaskTemplate.CreateTaskFrom(taskTemplate, ctx, null, false);
                });
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                [nameof(_cell)] = _cell.ID,
                [nameof(_killBonusValue)] = _killBonusValue,
                [nameof(_killBonusRes)] = _killBonusRes
            },
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _cell =  GameContext.Current.GetCell((string) state.Variables[nameof(_cell)]);
        // Convert.ToSingle accepts whichever boxed numeric type the saved value comes back as; a
        // direct (float) unboxing cast would need an exact float.
        _killBonusValue = Convert.ToSingle(state.Variables[nameof(_killBonusValue)]);
        _killBonusRes = state.Variables[nameof(_killBonusRes)].ToString();
    }

    /// <summary>
    /// The result does not depend on mummyCount: it is always 1 plus Global.GetMummyKillBonus().
    /// </summary>
    public static int GetMummyKillPerTurn(int mummyCount)
    {
        return 1 + Global.GetMummyKillBonus();
    }

    /// <summary>
    /// Gives one army per ten mummies, rounded, and never less than one. For example, 37 gives
    /// RoundToInt(3.7) = 4, while 4 gives RoundToInt(0.4) = 0, which is raised to 1.
    /// </summary>
    public static int GetArmyLostsPerTurn(int mummyCount)
    {
        return Mathf.Max(Mathf.RoundToInt(mummyCount * 0.1f), 1);
    }
}
