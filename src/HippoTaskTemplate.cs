/*
 * Defines the hippo task. CreateTemplate builds one template through a fluent chain that sets its
 * tooltip text, characteristics and parameters. It adds a triggered raid that may demolish nearby
 * farm tasks, migration abilities, and activated attack, worship, domesticate and feed abilities
 * taken from AnimalsTaskTemplateHelper. The raid condition reads and clears the _firstTurn field,
 * and GetState and SetState carry that field through saved state so a restored game keeps it.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

public class HippoTaskTemplate : TaskTemplateSource
{
    /// <summary>
    /// Lives on this template source rather than on a task, so the raid condition's first call made
    /// through this instance clears it for every later call made through it.
    /// </summary>
    public bool _firstTurn = true;
    public const string TaskName = "task_hippo_name";
    public const string IconId = "icon_hippo";
    

    #region SETTINGS

    /// <summary>
    /// Passed both to the tooltip income line and to DomesticateAbility, so the shown bonus and the
    /// applied one use the same value.
    /// </summary>
    private const float DomesticatedBonus = 0.8f; //%

    private const float FoodBonus = 0f; //%

    #endregion

    #region BONUSES

    /// <summary>
    /// A property, not a stored value: each read asks the helper again, so the attack text and
    /// reward get whatever it returns when the ability lambda runs.
    /// </summary>
    public static float ProductBonus => AnimalsTaskTemplateHelper.GetPredatorsKilledProductBonus();

    #endregion

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name(TaskName)
            .DynamicText((ctx, cell) =>
            {
                // Rebuilt each time the tooltip is drawn; the task found here is used without a
                // null check by every branch below.
                var task = cell.FindTask(TaskName);
                var danger = 0f;

                if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Aggressive))
                {
                    danger = ctx.GetCharacteristic(CharacteristicType.Danger);
                }

                // Checked after the aggressive branch, so if both states match the distrustful
                // value wins; it halves the task's own Danger, e.g. Danger 40 shows 20.
                if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Distrustful))
                {
                    danger = task.GetCharacteristic(CharacteristicType.Danger) * 0.5f;
                }

                var destroyChance = danger > 0 ? LocalizationManager.Get("tooltip_demolisheffect_chance_text", danger) : string.Empty;

                var domesticated = task.Has().DomesticatedStateIn(CharacteristicsConsts.DomesticatedStates.Domesticated);
                var value = ctx.GetCharacteristic(CharacteristicType.Relationship);
                var chance = Global.GetColorByValue(value, true);

                var productBonus = domesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, Consts.Income.Signs.AuthoritySign) + "\n" : string.Empty;
                var domesticWarning = domesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;

                // When there is neither a demolish chance nor a domestication line, productBonus
                // becomes a bare line break so the localized text keeps its layout.
                productBonus = string.IsNullOrEmpty(destroyChance + productBonus) ? "\n" : productBonus;

                if (string.IsNullOrEmpty(productBonus))
                {
                    destroyChance += "\n";
                }

                // Endless tasks show no countdown; otherwise Complexity 20 with Progress 5 shows
                // 15 turns left.
                var turnsLeft = task.Endless ? string.Empty : LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);

                return LocalizationManager.Get("task_hippo_text", destroyChance, productBonus, chance, value, ctx.GetCharacteristicState(CharacteristicType.Relationship).Trim(),
                    domesticWarning, turnsLeft);
            })
            .Complexity(20)
            .Characteristics(CharacteristicType.Relationship, CharacteristicType.Danger, CharacteristicType.Domesticated, CharacteristicType.CityBinded)
            .WithParameters(p =>
            {
                p.TaskIconId = IconId;
                p.TaskBackgroundId = "work_red";
                p.CancelableByImprovement = false;
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })

            .TriggeredAbility(p =>
            {
                p.Text =
                    "шанс каждые 3 хода субъект ищет Object в области 2 районов, чтобы произвести event";
                // Rolled on each evaluation: false on the very first call, on unexplored cells,
                // when the task is gone, or when the relationship is neither aggressive nor
                // distrustful.
                p.Condition = context =>
                {
                    if (_firstTurn)
                    {
                        // The flag is cleared before any other check, so the first call is spent
                        // even on an unexplored cell.
                        _firstTurn = false;
                        return false;
                    }

                    if (!context.IsExplored) return false;

                    var task = context.FindTask(TaskName);
                    if (task == null) return false;

                    if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Aggressive))
                    {
                        // Danger acts as the percent chance: an aggressive hippo with Danger 30
                        // fires on a roll of 30 or lower, a distrustful one with the same Danger
                        // on 15 or lower.
                        return Global.Random(0, 101) <= task.GetCharacteristic(CharacteristicType.Danger);
                    }

                    if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Distrustful))
                    {
                        return Global.Random(0, 101) <= task.GetCharacteristic(CharacteristicType.Danger) * 0.5f;
                    }

                    return false;
                };

                p.TargetSelector
                    .From(cell =>
                    {
                        // Candidates are cells connected within range 1 that are not ruined, have
                        // no improvement under way, hold no society and carry a garden, grain
                        // field or flax field task.
                        var connectedCells = GameContext.Current.GetConnectedCells(cell.ID, 1).ToArray();
                        return connectedCells.Select(x => GameContext.Current.City.Cells[x.Key])
                            .Where(x =>
                                !x.HasTaskEndsWith("_ruined")
                                && !x.ImprovementInProgress()
                                && !x.HasSociety
                                && (x.HasTask("garden") || x.HasTask("field_grain") || x.HasTask("field_flax")))
                            .Cast<ITarget>();
                    })
                    .ForEffect(trg =>
                    {
                        // Checked again when the effect applies, so a target ruined between
                        // selection and effect is skipped.
                        return trg.Has.NoTaskEndsWith("_ruined");
                    });
                p.Effect = () => new DemolishEffect(
                    LocalizationManager.Get("task_hippo_attacked_text"),
                    IconId,
                    "menu_red");

                // Ties the raid to a three-turn timing rule, used together with the random
                // condition above.
                p.AddTimingRule(new DefaultExpiredEveryTurn(3));
            })
            //Migration
            .TriggeredAbility(p =>
            {
                // Sets no condition here; it removes this task and shows the migration-failed
                // message built from the task's localized name.
                p.Effect = () => new RemoveTaskEffect(TaskName, null, true,
                    LocalizationManager.Get("effect_animals_migration_failed_text",
                        LocalizationManager.Get(TaskName)), IconId, "menu_red");
            })
            .TriggeredAbility(p => { AnimalsTaskTemplateHelper.PredatorMigrateAbility<HippoTaskTemplate>(p, TaskName, IconId, TaskName); })
            .ActivatedAbility(p =>
            {
                // The completion text and the reward both take ProductBonus as read when this
                // lambda runs; the 0 and 30 arguments go straight to the helper.
                AnimalsTaskTemplateHelper.AttackAbility(p, TaskName, TaskName,
                    "ability_attack_hippo_start_text",
                    "task_attack_hippo_text",
                    LocalizationManager.Get("task_attack_hippo_completed_text", ProductBonus), IconId,
                    0, 30, ProductBonus);
            })
            .ActivatedAbility(p =>
            {
                AnimalsTaskTemplateHelper.WorshipAbility(p, TaskName, TaskName, IconId, true);
            })
            .ActivatedAbility(p =>
            {
                AnimalsTaskTemplateHelper.DomesticateAbility(p, TaskName, TaskName, IconId, DomesticatedBonus, true);
            })
            .ActivatedAbility(p =>
            {
                AnimalsTaskTemplateHelper.FeedAbility(p, TaskName, TaskName, IconId);
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables = { { nameof(_firstTurn), _firstTurn } }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Reads back the key GetState wrote; Convert.ToBoolean accepts a boxed bool or a
        // "True"/"False" string, so the value survives a save that changes its stored type.
        _firstTurn = Convert.ToBoolean(state.Variables[nameof(_firstTurn)]);
    }
}
