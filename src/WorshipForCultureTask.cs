/*
 * Defines an endless, workerless worship task whose bonus resource, amount and icon come from the
 * constructor. On assignment two triggered abilities fire: one locks the cell's resources except
 * the chosen type, and the other adds the bonus to that type. The removed rule unlocks with the
 * same ignore list, so removal undoes the lock. GetState writes out all three fields and SetState
 * reads them back.
 */
using Facebook.Unity;
using System.Collections.Generic;

public class WorshipForCultureTask : TaskTemplateSource
{
    private float _cultureBonus;
    private string _iconId;
    private string _resourceType;

    public WorshipForCultureTask(float cultureBonus, string iconId, string resourceType)
    {
        _cultureBonus = cultureBonus;
        _iconId = iconId;
        _resourceType = resourceType;

    }

    public override TaskTemplate CreateTemplate()
    {
        return TaskTemplateSource.Template.Name("task_worshipForCulture_name")
            .AssignRule((TaskAssignRule.Parameters p) =>
            {
                p.WorkerRequired = false;
                // One copy per cell: a cell already holding this task fails the condition.
                p.Condition = (CellTask task, CellContext cell) => !cell.HasTask("task_worshipForCulture_name");
            })
            .WithParameters((TaskParameters p) =>
            {

                p.TaskEffect = true;
                p.Endless = true;
                p.CancelableByImprovement = true;
                p.CancelableWhenEmpty = true;
                p.TaskIconId = _iconId;
                p.TaskBackgroundId = "work_gold";
                p.WorkerAnimationId = "work_man_worshiping";

            })
            .RemovedRule((TaskRemovedRule.Parameters p) =>
            {
                p.Effect = () => new UnlockCellResourcesEffect() { ResourcesToIgnore = new List<string>() { _resourceType } };
            })
            .TriggeredAbility((TriggeredAbilityParameters p) =>
            {
                p.Text = "Отключаем работу ресурсов";
                // The effect factories read the fields when they run, not when the template is
                // built, so a later SetState changes what they produce.
                p.Effect = () => new LockCellResourcesEffect() { ResourcesToIgnore = new List<string>() { _resourceType } };
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility((TriggeredAbilityParameters p) =>
            {

                p.Effect = () => new ChangeModifierModifiersEffect("task_worshipForCulture_name", new Dictionary<string, TaskPriceModifiers>{
                    {_resourceType, new TaskPriceModifiers {AddModifier = _cultureBonus}},
                }, new List<string> { "cells" });
                p.AddTimingRule(new DefaultExpiredOnAssign());
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                ["_cultureBonus"] = _cultureBonus,
                ["_iconId"] = _iconId,
                ["_resourceType"] = _resourceType,
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Convert.ToSingle accepts any convertible numeric value, so a bonus restored as a double
        // or another number type still reads back; the string fields need an exact cast.
        _cultureBonus = System.Convert.ToSingle(state.Variables["_cultureBonus"]);
        _iconId = (string)state.Variables["_iconId"];
        _resourceType = (string)state.Variables["_resourceType"];
    }

}
