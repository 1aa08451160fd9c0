/// <summary>
/// Builds the task for clearing a thicket or swamp cell with one worker. Resources are locked when
/// a worker is assigned and unlocked when the task is removed, and ChangeLandEffect then changes
/// the land using the ability's icon. The tooltip key is chosen in the constructor and carried
/// through GetState and SetState, while the ability asset is looked up again by id on restore.
/// </summary>
public class ClearLandTaskTemplate : TaskTemplateSource
{
    private string _abilityId;
    private AbilityAssets _data;
    private string tooltipText;

    public ClearLandTaskTemplate(string abilityId)
    {
        _abilityId = abilityId;
        _data = GameContext.Current.AbilityAssets[abilityId];
        // Only the exact thicket id gets the thicket tooltip; every other id falls to the swamp
        // key.
        tooltipText = (abilityId == "ability_thicket_clear_name") ? "improvement_thicket_clear_progress" : "improvement_swamp_clear_progress";
    }

    public override TaskTemplate CreateTemplate()
    {
        // The tooltip shows the work left, Complexity minus Progress (10 and 4 show 6), along with
        // WildgroveTaskTemplate's production amount.
        return Template.Name("task_clear_land_name")
            .DynamicText((task, cell) => LocalizationManager.Get(tooltipText, task.Complexity - task.Progress, WildgroveTaskTemplate.ProductionAmount))
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = true;
                p.TaskIconId = _data.IconId;
                p.TaskBackgroundId = "work_gold";
                p.WorkerAnimationId = "work_man_clearance";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = true;
            })
            .RemovedRule(p =>
            {
                p.Effect = () => new UnlockCellResourcesEffect();
            })
            .TriggeredAbility(p =>
            {
                p.Text = "Отключаем работу ресурсов";
                p.Effect = () => new LockCellResourcesEffect();
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Effect = () => new ChangeLandEffect(_data.IconId, "menu_gray");
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                ["_dataId"] = _abilityId,
                ["tooltipText"] = tooltipText,
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _abilityId = (string)state.Variables["_dataId"];
        _data = GameContext.Current.AbilityAssets[_abilityId];
        // The tooltip key is read back from state, not recomputed from the id.
        tooltipText = (string)state.Variables["tooltipText"];
    }
}
