/// <summary>
/// Builds the endless, worker-free task that stands for a finished improvement on its cell, named
/// by the improvement id. On assignment it adds the improvement's rent as a resource source, and
/// when micromanagement construction is selected it rechecks the cell's possible improvements. It
/// offers a demolish ability usable only at the maximum improvement level. Its text joins rent,
/// bonus, an optional housing line and an optional bonus against mummies, and the icon, background,
/// terrain and map object come from the improvement and its ability asset.
/// </summary>
public class ImprovementCompletedTaskTemplate : TaskTemplateSource
{
    private Improvement _improvement;
    private string _taskName;

    public ImprovementCompletedTaskTemplate(Improvement improvement)
    {
        _improvement = improvement;
        // The task name is the improvement id itself, and it is saved separately so it survives
        // SetState.
        _taskName = _improvement.Id;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(_taskName)
            .IsImprovement()
            .DynamicText((task, cell) =>
            {
                var rentText = Global.GetImprovementRentText(_improvement);
                var bonusText = Global.GetImprovementBonusText(_improvement);

                var populationLimitModifierText = string.Empty;
                // The housing line appears only when the population limit modifier is positive;
                // zero or negative leaves it empty.
                if (_improvement.PopulationLimitModifier > 0)
                {
                    populationLimitModifierText = LocalizationManager.Get("improvement_description_houses", GameContext.Current.GetTotalPopulationLimit(_improvement));
                }

                var gradBonusText = string.Empty;
                // The mummy line needs all three conditions: the mummy mode is selected, the
                // improvement is the cemetery, and the bonus is available.
                if (Global.GameParamSelected("mode_mummy") && _improvement.Id == "cemetery" && Global.MummyKillTombsBonusAvailable())
                {
                    gradBonusText = LocalizationManager.Get("tooltip_bonus_versus_mummies", 1);
                }

                // The argument order is fixed by the format key, and the two empty strings fill
                // slots this task leaves blank.
                return LocalizationManager.Get("improvement_desctiption",
                    LocalizationManager.Get(Improvement.ToAbilityName(_improvement.Id)),
                    LocalizationManager.Get(_improvement.Description),
                    string.Empty,
                    rentText,
                    bonusText,
                    populationLimitModifierText,
                    string.Empty,
                    gradBonusText);
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .WithParameters(p =>
            {
                var ability = GameContext.Current.AbilityAssets[Improvement.ToAbilityName(_improvement.Id)];

                p.TaskIconId = ability.IconId;
                p.TaskBackgroundId = ability.BackgroundId;
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.WorkerAnimationId = _improvement.CompletedAnimationId;
                p.WorkerBackgroundId = _improvement.CompleteBackgroundId;
                p.TerrainId = _improvement.TerrainId;
                p.MapObjectId = _improvement.MapObjectId;
            })
            .TriggeredAbility(p =>
            {
                p.Text = "";
                p.Effect = () => new AddSourceToResourceEffect(_improvement.Rent);
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Check all possible improvements on cell";
                p.Effect = () => new UpdateImprovementAbilities();
                p.Condition = ctx => Global.GameParamSelected("micromanagement_construction");
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_demolish_" + _improvement.Id + "_name";
                p.Effect = () => new DemolishImprovementEffect(_improvement);
                // Demolish is offered only while this improvement's level equals the highest level
                // the context reports.
                p.Condition = (context) => _improvement.Level == context.GetMaxImprovementLevel();
                p.DynamicText = (source) => LocalizationManager.Get("task_improvement_demolish_2",
                    LocalizationManager.Get("improvement_demolish_text", 1),
                    LocalizationManager.Get("tooltip_stop_production_text"));
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
            { Variables = { ["_improvement"] = _improvement.Id, ["_taskName"] = _taskName } };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _improvement = GameContext.Current.Improvements[(string)state.Variables["_improvement"]];
        _taskName = (string)state.Variables["_taskName"];
    }
}
