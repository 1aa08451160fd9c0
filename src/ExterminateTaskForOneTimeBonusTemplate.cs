/*
 * Builds a task template that needs no worker and is driven by the values given to the
 * constructor. Its first triggered ability locks the cell's resources and carries an on-assign
 * timing rule, and its removal rule unlocks them again. A second ability, with no condition or
 * timing rule, combines a OneTimeBonusEffect (bonus, resource ids, parent task name) with a
 * notification. CreateTemplate reads the fields through closures, and GetState and SetState
 * round-trip the same nine fields through a Variables dictionary keyed by field name.
 */
using System;

public class ExterminateTaskForOneTimeBonusTemplate : TaskTemplateSource
{
	public ExterminateTaskForOneTimeBonusTemplate(
				string taskName, string parentTask,
				string iconId, string backgroundId, string workerAnimationId,
				string workerBackgroundId, float bonus, string notification,
				params string[] resourceIds)
	{
		_taskName = taskName;
		_parentTask = parentTask;
		_iconId = iconId;
		_backgroundId = backgroundId;
		// The params array is stored as passed. With no trailing arguments it is an empty array
		// rather than null.
		_resourceIds = resourceIds;
		_workerAnimationId = workerAnimationId;
		_bonus = bonus;
		_workerBackgroundId = workerBackgroundId;
		_notification = notification;
	}	

    public override TaskTemplate CreateTemplate()
    {
        return Template
			.Name(_taskName)
			.AssignRule(p => p.WorkerRequired = false)
			.WithParameters(p => 
							{
							 	p.CancelableWhenEmpty = true;
								p.TaskIconId = _iconId;
								p.TaskBackgroundId = _backgroundId;
								p.WorkerAnimationId = _workerAnimationId;
								p.WorkerBackgroundId = _workerBackgroundId;
								p.TaskEffect = true;
							})
			.RemovedRule(p => p.Effect = () => new UnlockCellResourcesEffect())
 			.TriggeredAbility(p =>
			        {
						p.Text = "Отключаем работу ресурсов";
						// Effects are given as lambdas, so each trigger builds a fresh effect
						// object instead of sharing one instance.
						p.Effect = () => new LockCellResourcesEffect();
						p.AddTimingRule(new DefaultExpiredOnAssign());
			        })
			.TriggeredAbility(p =>
					{
   						p.Effect = () =>
							new CompoundEffect(
										new OneTimeBonusEffect(_bonus, _resourceIds, _parentTask, true, false),
										new SendNotificationEffect(_notification, _iconId, "menu_gold")
										);
					});
    }

    public override TaskTemplateSourceState GetState()
    {
        // These keys must match the ones SetState reads exactly, or SetState's dictionary lookup
        // fails.
        return new TaskTemplateSourceState(this)
        {
             Variables = {
				{"_taskName", _taskName},
				{"_parentTask", _parentTask},
				{"_iconId", _iconId},
				{"_backgroundId", _backgroundId},
				{"_resourceIds", _resourceIds},
				{"_workerAnimationId", _workerAnimationId},
				{"_bonus", _bonus},
				{"_workerBackgroundId", _workerBackgroundId},
				{"_notification", _notification}
			 }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _taskName 			= (string)state.Variables["_taskName"];
        _parentTask	 		= (string)state.Variables["_parentTask"];
        _iconId 			= (string)state.Variables["_iconId"];
        _backgroundId 		= (string)state.Variables["_backgroundId"];
        _resourceIds 		= (string[])state.Variables["_resourceIds"];
        _workerAnimationId	= (string)state.Variables["_workerAnimationId"];
        // Convert.ToSingle accepts any convertible numeric type, while a direct (float) unbox
        // would throw if the stored value comes back as, say, a double.
        _bonus				= Convert.ToSingle(state.Variables["_bonus"]);
		_workerBackgroundId = (string)state.Variables["_workerBackgroundId"];
		_notification 		= (string)state.Variables["_notification"];
    }

	private string _taskName;
	private string _parentTask;
	private string _tooltipKey;
	private string _iconId;
	private string _backgroundId;
	private string _workerAnimationId;
	private string _workerBackgroundId;
	private string[] _resourceIds;
	private float _bonus;
	private string _notification;
}
