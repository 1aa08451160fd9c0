/*
 * Defines a task that needs a worker. On assignment it locks the cell's resources, and each turn
 * it rolls against a stored fraction. On success it grants a worker bonus tied to the parent task
 * and removes itself, and its removal rule unlocks the resources. CreateTemplate's lambdas read
 * the constructor's fields, and GetState/SetState round-trip those same fields so a loaded game
 * rebuilds an equal template.
 */
using System;
using UnityEngine;

public class AddWorkerWithChanceTaskTemplate : TaskTemplateSource
{
    string _taskName;
    string _parentTask;
    string _tooltipKey;
    string _iconId;
    string _backgroundId;
    string _workerAnimationId;
    int _bonus;
    /// <summary>
    /// Compared with UnityEngine.Random.value, which lies between 0 and 1, so this is a per-turn
    /// fraction: 0.25 fires on roughly a quarter of turns and 0 never fires.
    /// </summary>
    float _chance;

    public AddWorkerWithChanceTaskTemplate(string taskName, string parentTask, string iconId, string backgroundId, string workerAnimationId, int bonus, float chance)
    {
        _taskName = taskName;
        _parentTask = parentTask;
        _iconId = iconId;
        _backgroundId = backgroundId;
        _workerAnimationId = workerAnimationId;
        _bonus = bonus;
        _chance = chance;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(_taskName)
            .AssignRule(p => p.WorkerRequired = true)
            .WithParameters(p =>
            {
                p.Endless = true;
                p.TaskEffect = true;
                p.CancelableWhenEmpty = true;
                p.TaskIconId = _iconId;
                p.TaskBackgroundId = _backgroundId;
                p.WorkerAnimationId = _workerAnimationId;
            })
            .RemovedRule(p => p.Effect = () => new UnlockCellResourcesEffect())
            .TriggeredAbility(p =>
            {
                p.Text = "Отключаем работу ресурсов";
                p.Effect = () => new LockCellResourcesEffect();
                // Lock runs on assignment and pairs with the removed rule's unlock above, so the
                // cell is not left locked once the task goes.
                p.AddTimingRule(new DefaultExpiredOnAssign());
            })
            .TriggeredAbility(p =>
            {
                p.Condition = context => UnityEngine.Random.value < _chance;
                p.Effect = () => new CompoundEffect(new WorkerBonusEffect(_bonus, _parentTask, false), new RemoveTaskEffect(_taskName));
                p.AddTimingRule(new DefaultExpiredEveryTurn());
            });
    }

    public override TaskTemplateSourceState GetState()
    {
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
                [nameof(_chance)] = _chance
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
        // Convert is used instead of an unboxing cast so a number restored as another numeric
        // type, such as a long or double, still converts. Keys are nameof field names, so renaming
        // a field changes its saved key.
        _bonus = Convert.ToInt32(state.Variables[nameof(_bonus)]);
        _chance = Convert.ToSingle(state.Variables[nameof(_chance)]);
    }
}
