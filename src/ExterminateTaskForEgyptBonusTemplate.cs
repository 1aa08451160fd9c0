/*
 * Defines a task that needs a worker, locks the cell's resources on assignment and unlocks them on
 * removal. Its second ability applies a worker bonus tied to the parent task together with a
 * notification using the task's icon. Unlike the chance-based variant, it makes no roll and never
 * removes itself. Constructor fields drive CreateTemplate, and GetState/SetState persist them.
 */
using System;

public class ExterminateTaskForEgyptBonusTemplate : TaskTemplateSource
{
    string _taskName;
    string _parentTask;
    string _tooltipKey;
    string _iconId;
    string _backgroundId;
    string _workerAnimationId;
    string _notification;
    int _bonus;

    public ExterminateTaskForEgyptBonusTemplate(string taskName, string parentTask, string iconId, string backgroundId, string workerAnimationId, int bonus, string notification)
    {
        _taskName = taskName;
        _parentTask = parentTask;
        _iconId = iconId;
        _backgroundId = backgroundId;
        _workerAnimationId = workerAnimationId;
        _bonus = bonus;
        _notification = notification;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(_taskName)
            .AssignRule(p => p.WorkerRequired = true)
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = true;
                p.TaskIconId = _iconId;
                p.TaskBackgroundId = _backgroundId;
                p.WorkerAnimationId = _workerAnimationId;
                p.TaskEffect = true;
            })
            .RemovedRule(p => p.Effect = () => new UnlockCellResourcesEffect())
            .TriggeredAbility(p =>
            {
                p.Text = "Отключаем работу ресурсов";
                p.Effect = () => new LockCellResourcesEffect();
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                // This ability sets no condition and no timing rule, so no roll or parent check
                // precedes the bonus and notification.
                p.Effect = () => new CompoundEffect(
                    new WorkerBonusEffect(_bonus, _parentTask, false),
                    new SendNotificationEffect(_notification, _iconId, "menu_gold")
                );
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        // Keys come from nameof, so renaming a field changes its saved key and older saves would
        // no longer find it.
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                [nameof(_taskName)] = _taskName,
                [nameof(_parentTask)] = _parentTask,
                [nameof(_iconId)] = _iconId,
                [nameof(_backgroundId)] = _backgroundId,
                [nameof(_workerAnimationId)] = _workerAnimationId,
                [nameof(_bonus)] = _bonus,
                [nameof(_notification)] = _notification
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _taskName = (string)state.Variables[nameof(_taskName)];
        _parentTask = (string)state.Variables[nameof(_parentTask)];
        _iconId = (string)state.Variables[nameof(_iconId)];
        _backgroundId = (string)state.Variables[nameof(_backgroundId)];
        _workerAnimationId = (string)state.Variables[nameof(_workerAnimationId)];
        // Convert turns a bonus restored as another numeric type into an int, where an unboxing
        // cast of, for example, a boxed long would throw.
        _bonus = Convert.ToInt32(state.Variables[nameof(_bonus)]);
        _notification = (string)state.Variables[nameof(_notification)];
    }
}
