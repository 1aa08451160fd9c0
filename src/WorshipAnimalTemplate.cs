/*
 * Runs a worship task next to a parent animal task on the same cell, finding the parent by name.
 * While the worship task is active, it locks the cell's resources and sets improvement costs to 0;
 * removal rules unlock the resources and set costs back to 1. The task removes itself when the
 * parent task is gone or the animal is domesticated. On each turn with workers present, it raises
 * the parent's relationship by RelationPerTurn, and at the 33, 66 and 99 thresholds it cuts the
 * parent's danger and notifies the player.
 */
using UnityEngine;

public class WorshipAnimalTemplate : TaskTemplateSource
{
	public static readonly float RelationPerTurn = 3f;

	public static readonly float WorshipBonusPerTurn = 0.5f;

	private string _taskName;

	private string _parentTaskName;

	private string _animalNameKey;

	private string _notificationIconId;

	private bool _badAnimal;

	public WorshipAnimalTemplate(string taskName, string parentTaskName, string animalNameKey, string notificationIconId, bool badAnimal = true)
	{
		_taskName = taskName;
		_parentTaskName = parentTaskName;
		_animalNameKey = animalNameKey;
		_notificationIconId = notificationIconId;
		_badAnimal = badAnimal;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(_taskName).DynamicText(delegate(CellTaskContext ctx, CellContext cell)
		{
			string arg = LocalizationManager.Get("ability_animals_worship_inprogress_tooltip_header_text", LocalizationManager.Get(_animalNameKey));
			return LocalizationManager.Get("ability_animals_worship_inprogress_generic_tooltip_text", arg, WorshipBonusPerTurn.ToString(), RelationPerTurn.ToString()) + LocalizationManager.Get("tooltip_stop_production_text");
		}).WithParameters(delegate(TaskParameters p)
		{
			p.TaskEffect = true;
			p.Endless = true;
			p.CancelableWhenEmpty = true;
			p.TaskIconId = "icon_maat";
			p.TaskBackgroundId = "work_brown";
			p.WorkerAnimationId = "work_man_worshiping";
		})
			.AssignRule(delegate(TaskAssignRule.Parameters p)
			{
				p.WorkerRequired = false;
			})
			.RemovedRule(delegate(TaskRemovedRule.Parameters p)
			{
				// This sets improvement cost multipliers back to 1, undoing the 0 applied while
				// the worship task was active.
				p.Effect = () => new ChangeAllImprovementsCostEffect(1f, 1f);
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				// The parent's existence is checked both when the source changes here and on
				// assign below, so the task is removed in either case.
				p.Condition = (CellContext context) => context.FindTask(_parentTaskName) == null;
				p.Effect = () => new RemoveTaskEffect(_taskName);
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				p.Condition = delegate(CellContext context)
				{
					CellTaskContext parentTask = context.FindTask(_parentTaskName);
					// A missing parent also counts here, so the Has() call is reached only when
					// the parent exists.
					return parentTask == null || parentTask.Has().DomesticatedStateIn("domesticated_true");
				};
				p.Effect = () => new RemoveTaskEffect(_taskName);
				p.AddTimingRule(new DefaultExpiredOnAssign());
			})
			.RemovedRule(delegate(TaskRemovedRule.Parameters p)
			{
				p.Effect = () => new UnlockCellResourcesEffect();
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				p.Text = "Отключаем работу ресурсов";
				p.Effect = () => new CompoundEffect(new LockCellResourcesEffect(), new ChangeAllImprovementsCostEffect(0f));
				p.AddTimingRule(new DefaultExpiredOnAssign());
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				p.Condition = (CellContext context) => context.WorkersCount > 0 && context.FindTask(_parentTaskName) != null;
				// The callback receives the relationship value from before this turn's +3, so it
				// can tell which threshold was just crossed.
				p.Effect = () => new ChangeCharacteristicEffect(CharacteristicType.Relationship, _parentTaskName, RelationPerTurn, true, delegate(CellContext cell, float previousRelation)
				{
					CellTaskContext parentTask = cell.FindTask(_parentTaskName);
					float relation = parentTask.GetCharacteristic(CharacteristicType.Relationship);
					// Nothing happens below 33, or when the relationship was already above 99
					// before this turn, so the "best" notice fires only once.
					if (!(relation < 33f) && !(previousRelation > 99f))
					{
						string notificationKey = string.Empty;
						// The "best" branch is checked first, so a step that crosses both 66 and
						// 99 only reports "best": 97 + 3 = 100 passes the negated danger, for
						// example −10 when danger is 10.
						if (relation > 99f)
						{
							notificationKey = "task_animal_relation_changed_best_text";
							parentTask.ChangeCharacteristic(CharacteristicType.Danger, parentTask.GetCharacteristic(CharacteristicType.Danger) * -1f);
						}
						else if (previousRelation < 33f && relation >= 33f)
						{
							notificationKey = (_badAnimal ? "task_badanimal_relation_changed_neutral_text" : "task_goodanimal_relation_changed_neutral_text");
							parentTask.ChangeCharacteristic(CharacteristicType.Danger, parentTask.GetCharacteristic(CharacteristicType.Danger) * -0.5f);
						}
						else if (previousRelation < 66f && relation >= 66f)
						{
							notificationKey = (_badAnimal ? "task_badanimal_relation_changed_good_text" : "task_goodanimal_relation_changed_good_text");
							parentTask.ChangeCharacteristic(CharacteristicType.Danger, parentTask.GetCharacteristic(CharacteristicType.Danger) * -1f);
						}
						if (!string.IsNullOrEmpty(notificationKey))
						{
							UserInterfaceProvider.AddNotification(cell, _notificationIconId, "menu_green", string.Empty, LocalizationManager.Get(notificationKey, LocalizationManager.Get(_animalNameKey)));
						}
					}
				});
				// This check runs every turn, so the relationship climbs by RelationPerTurn on
				// each turn that has workers.
				p.AddTimingRule(new DefaultExpiredEveryTurn());
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_taskName"] = _taskName,
				["_parentTaskName"] = _parentTaskName,
				["_animalNameKey"] = _animalNameKey,
				["_notificationIconId"] = _notificationIconId,
				["_badAnimal"] = _badAnimal
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_taskName = (string)state.Variables["_taskName"];
		_parentTaskName = (string)state.Variables["_parentTaskName"];
		_animalNameKey = (string)state.Variables["_animalNameKey"];
		_notificationIconId = (string)state.Variables["_notificationIconId"];
		// Convert.ToBoolean accepts the saved value even when it is not stored as an exact bool.
		_badAnimal = System.Convert.ToBoolean(state.Variables["_badAnimal"]);
	}
}
