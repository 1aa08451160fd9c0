/// <summary>
/// Defines the endless pearl-bed task. Its single activated ability starts a
/// PearlsUpgradeTaskTemplate task that is set up as a dues source and prices luxury at
/// PearlsUpgradeTaskTemplate.BonusAmount.
/// </summary>
public class PearlsTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_pearls_name";
    /// <summary>
    /// BasicAmount is used only in the description text.
    /// </summary>
    public static readonly int BasicAmount = 2;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_egypt_pearls_text", BasicAmount))
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_pearl";
                p.TaskBackgroundId = "work_green";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_pearl_upgrade";
                // GetEffectText is called each time the text is shown, so it reflects the current
                // ChanceToKillWorker.
                p.DynamicText = source => LocalizationManager.Get("ability_pearl_upgrade_text", PearlsUpgradeTaskTemplate.GetEffectText());
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        // The callback sets the new task's source type and adds a luxury price of
                        // 3, which is BonusAmount cast to float. Each created task gets its own
                        // single Add.
                        TaskTemplate.CreateTaskFrom<PearlsUpgradeTaskTemplate>(cell, task => {
                            task.SourceTypeId = "dues";
                            task.Prices.Add("luxury", (float)PearlsUpgradeTaskTemplate.BonusAmount);
                        });
                    });
                };
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
