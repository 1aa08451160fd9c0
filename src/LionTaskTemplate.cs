/*
 * Defines the lion task. CreateTemplate chains a tooltip with the chance of losing a worker and a
 * triggered ability that may destroy a worker on the lion's cell or a neighbouring one. It adds
 * migration abilities that avoid rivers, plus activated attack, worship, domesticate and feed
 * abilities from AnimalsTaskTemplateHelper. The worker-attack condition reads and clears the
 * _firstTurn field, which GetState and SetState carry through saved state.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class LionTaskTemplate : TaskTemplateSource
{
    /// <summary>
    /// Held on the template source, not per task; the attack condition clears it on its first
    /// evaluation over an explored cell.
    /// </summary>
    public bool _firstTurn = true;
    public const string TaskName = "task_lion_name";
    private const float DomesticatedBonus = 0.8f; //%

    private const float FoodBonus = 0f; //%

    public const string IconId = "icon_lion_regular";

    /// <summary>
    /// Re-read from the helper on each access rather than stored.
    /// </summary>
    public static float ProductBonus => AnimalsTaskTemplateHelper.GetPredatorsKilledProductBonus();

    public override TaskTemplate CreateTemplate()
    {
        return Template
            .Name(TaskName)
            .DynamicText((ctx, cell) =>
            {
                // Uses the same rule as the attack roll below: the aggressive state shows Danger
                // and the distrustful state shows half of it, overriding if both match, e.g.
                // Danger 60 shows 30 when distrustful.
                var task = cell.FindTask(TaskName);
                var danger = 0f;

                if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Aggressive))
                {
                    danger = ctx.GetCharacteristic(CharacteristicType.Danger);
                }

                if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Distrustful))
                {
                    danger = task.GetCharacteristic(CharacteristicType.Danger) * 0.5f;
                }

                var destroyChance = danger > 0 ? LocalizationManager.Get("tooltip_lions_loose_worker_chance_text", danger) : string.Empty;
                var domesticated = task.Has().DomesticatedStateIn(CharacteristicsConsts.DomesticatedStates.Domesticated);
                var value = ctx.GetCharacteristic(CharacteristicType.Relationship);
                var chance = Global.GetColorByValue(value, true);


                var productBonus = domesticated ? Global.GetIncomePerTurnString(DomesticatedBonus, Consts.Income.Signs.AuthoritySign) + "\n" : string.Empty;
                var domesticWarning = domesticated ? LocalizationManager.Get("animals_domesticated_tooltip_text") : string.Empty;

                // Falls back to a bare line break when there is no chance line and no
                // domestication line, so the text keeps its layout.
                productBonus = string.IsNullOrEmpty(destroyChance + productBonus) ? "\n" : productBonus;

                if (string.IsNullOrEmpty(productBonus))
                {
                    destroyChance += "\n";
                }

                // Endless tasks get no countdown; others use the shared turns-left formatter.
                var turnsLeft = task.Endless ? string.Empty : Global.GetTurnsLeftString(ctx);

                return LocalizationManager.Get("task_lion_text", destroyChance, productBonus, chance, value, ctx.GetCharacteristicState(CharacteristicType.Relationship).Trim(),
                    domesticWarning,
                    turnsLeft);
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
            //Lion migration
            .TriggeredAbility(p =>
            {
                p.Effect = () => new RemoveTaskEffect(TaskName, null, true,
                    LocalizationManager.Get("effect_animals_migration_failed_text",
                        LocalizationManager.Get(TaskName)), IconId, "menu_red");
            })
            //Lion kill's a worker
            .TriggeredAbility(p =>
            {
                // Returns true only after the first explored evaluation, and only when the task
                // still exists, at least one explored neighbour has workers, and the relationship
                // roll succeeds.
                p.Condition = context =>
                {
                    // Exploration is checked before the flag, so the first-turn skip is only spent
                    // on an explored cell.
                    if (!context.IsExplored)
                        return false;

                    if (_firstTurn)
                    {
                        _firstTurn = false;
                        return false;
                    }

                    var task = context.FindTask(TaskName);
                    if (task == null) return false;

                    // Only neighbours within range 1 count here, not the lion's own cell, so a
                    // lion with workers only on its own cell never triggers.
                    var connectedCells = GameContext.Current.GetConnectedCells(context.Cell.ID, 1);
                    if (!connectedCells.Select(x => GameContext.Current.City.Cells[x.Key]).Any(x=> x.WorkersCount > 0 && x.IsExplored))
                        return false;

                    if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Aggressive))
                    {
                        // Strict comparison: an aggressive lion with Danger 20 fires on rolls
                        // below 20, and a distrustful one compares against 10.
                        return Global.Random(0, 101) < task.GetCharacteristic(CharacteristicType.Danger);
                    }

                    if (task.Has().RelationshipStateIn(CharacteristicsConsts.RelationshipStates.Distrustful))
                    {
                        return Global.Random(0, 101) < task.GetCharacteristic(CharacteristicType.Danger) * 0.5f;
                    }
                    return false;
                };
                p.TargetSelector
                    .From(cell =>
                    {
                        // Unlike the condition, the target list adds the lion's own cell to the
                        // candidates.
                        var nearCells = GameContext.Current.GetConnectedCells(cell.ID, 1).Select(c => c.Key).ToList();
                        nearCells.Add(cell.ID);

                        return
                            nearCells.Select(x => GameContext.Current.City.Cells[x])
                                .Where(x=> x.WorkersCount > 0 && x.IsExplored)
                                .Cast<ITarget>();
                    })
                    .ForEffect(trg =>
                    {
                        // Excludes any target that carries the lion task, which includes the
                        // lion's own cell while the task is on it.
                        return trg.Has
                            .NoTask(TaskName);
                    });
                p.Effect = () => new DestroyWorkerEffect(1, true, false, false,
                    LocalizationManager.Get("task_lion_attacked_text"),
                    IconId,
                    "menu_red");
                // Links this attack to a three-turn timing rule alongside the random condition.
                p.AddTimingRule(new DefaultExpiredEveryTurn(3));
            })
            .TriggeredAbility(p =>
            {
                // Migration filters out river landscapes, as the hyena template does.
                AnimalsTaskTemplateHelper.PredatorMigrateAbility<LionTaskTemplate>(p, TaskName, IconId, TaskName, cell => cell.CellLandscape.ID != "h_river");
            })
            .ActivatedAbility(p =>
            {
                // The completion text and the reward both use ProductBonus as read when this
                // lambda runs; 0 and 30 go straight to the helper.
                AnimalsTaskTemplateHelper.AttackAbility(p, TaskName, TaskName,
                    "ability_attack_lion_start_text",
                    "task_attack_lion_text",
                    LocalizationManager.Get("task_attack_lion_completed_text", ProductBonus), IconId,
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
        // Restores the flag from the key written by GetState, so a loaded game does not repeat the
        // first-turn skip.
        _firstTurn = Convert.ToBoolean(state.Variables[nameof(_firstTurn)]);
    }
}
