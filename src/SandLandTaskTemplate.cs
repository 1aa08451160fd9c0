/*
 * Defines an endless, workerless penalty task that cuts every resource of the cell's improvements
 * and cannot be dropped as empty. The player clears it through an activated ability that
 * exterminates it. TaskName and ResourceDebuff are shared static values read by both the text and
 * the modifier.
 */
using Facebook.Unity;
using System;

public class SandLandTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_sand_land_name";
    public static readonly Int32 ResourceDebuff = 20;

    public override TaskTemplate CreateTemplate()
    {
        return TaskTemplateSource.Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_egypt_sand_city_text", ResourceDebuff))
            .WithParameters(p =>
            {

                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_sand";
                p.TaskBackgroundId = "work_red";

            })
            .AssignRule(p => p.WorkerRequired = false)
            .TriggeredAbility(p =>
            {

                p.Effect = () => new CompoundEffect(
					new ChangeModifierModifiersEffect(TaskName,
                        ChangeModifierModifiersEffect.AllResources(1 - ResourceDebuff * 0.01f),
                        ChangeModifierModifiersEffect.AllImprovements("cells"))
                );
                p.AddTimingRule(new DefaultExpiredOnAssign());

            })
            .ActivatedAbility(p =>
            {

                p.Name = "ability_sand_region_remove";
                p.DynamicText = source => LocalizationManager.Get("ability_sand_region_remove_text", SandRegionClearingTaskTemplate.BasicDuration);
                p.Effect = () => new ExterminateTaskEffect(TaskName);

            });

    }

    public override TaskTemplateSourceState GetState()
    {
        var state = new TaskTemplateSourceState(this);
        return state;
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }

}
