/*
 * Builds CellTask objects from fluent templates and rebuilds them from saved state. Each fluent
 * method queues an action. Create sets defaults, runs the queued actions in order and then runs
 * the caller's callback on the template's single task object. TaskTemplateSource subclasses
 * produce templates and save their variables in a TaskTemplateSourceState that records the
 * source's type name. RestoreTask uses that state to recreate the source, build a new task, copy
 * the old task's fields onto it and put it back in the same slot of the cell's task list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using System.Linq;

public class TaskTemplate
{
    /// <summary>
    /// There is one task object per template: every Create call runs the queued actions on this
    /// same instance and returns it, so list-adding actions append again on a repeat call.
    /// </summary>
    private readonly CellTask _task = new CellTask();
    private readonly List<Action<CellTask>> _initActions = new List<Action<CellTask>>();

	/// <summary>
	/// Creates the source with its parameterless constructor, builds the task and tries to assign
	/// it. When assignment succeeds on a hidden cell, the cell becomes visible only if the task is
	/// the explore task. The name is compared ordinally here and case-insensitively in the overload
	/// below. The source state is stored on the task whether or not assignment succeeded.
	/// </summary>
	public static void CreateTaskFrom<T>(CellContext cell, Action<CellTask> onInitialize = null, bool onTop = false) where T : TaskTemplateSource, new()
    {
        var source = new T();
        var template = source.CreateTemplate();
        var task = template.Create(onInitialize);
        if (cell.TryAssignTask(task, onTop))
            if (!cell.IsVisible)
                cell.IsVisible = task.Name == ExploreTaskTemplate.TaskName;
        task.TemplateSourceState = source.GetState();
    }

	/// <summary>
	/// Same flow for an existing source instance, which keeps whatever state the caller gave it.
	/// </summary>
	public static void CreateTaskFrom<T>(T source, CellContext cell, Action<CellTask> onInitialize = null, bool onTop = false) where T : TaskTemplateSource
	{
		var template = source.CreateTemplate();
		var task = template.Create(onInitialize);
        if (cell.TryAssignTask(task, onTop))
            if (!cell.IsVisible)
                cell.IsVisible = task.Name.Equals(ExploreTaskTemplate.TaskName, StringComparison.InvariantCultureIgnoreCase);
		task.TemplateSourceState = source.GetState();
	}

	/// <summary>
	/// Does nothing when the task carries no saved source state.
	/// </summary>
	public static void RestoreTask(CellTaskContext taskContext, CellContext cell)
    {
        var se = taskContext.Task.TemplateSourceState;
        if (se == null)
            return;

        var typeName = se.TemplateTypeName;
        var type = Type.GetType(typeName);
        TaskTemplateSource source = null;
        // If the source has no usable parameterless constructor, the code falls back to an
        // uninitialized object. Its constructors and field initializers never run, so SetState
        // must supply every piece of state it needs.
        try
        {
            source = Activator.CreateInstance(type) as TaskTemplateSource;
        }
        catch
        {
            source = FormatterServices.GetUninitializedObject(type) as TaskTemplateSource;
        }
        if(source == null)
        {
            Debug.LogError("Cannnot restore TaskTemplateSource from " + typeName);
            return;
        }

        // A failing SetState is only logged. Restoring continues, and the template is built from
        // whatever state the source holds.
        try
        {
            source.SetState(se);
        }
        catch(Exception e)
        {
            Debug.LogWarningFormat("Cannot restore {0} state! Exception: {1}", type.Name, e.ToString());
        }

        var template = source.CreateTemplate();
        // The rebuilt task gets its abilities and rules from the template. The fields copied below
        // carry over the saved task's runtime values, such as progress, deadline, modifiers and
        // prices. A field left out of this list keeps the template's value.
        var newTask = template.Create(null);

        var oldTask = taskContext.Task;


        newTask.CancelableWhenEmpty = oldTask.CancelableWhenEmpty;
        newTask.CancelableByImprovement = oldTask.CancelableByImprovement;
        newTask.Characteristics = oldTask.Characteristics;
        newTask.Capacity = oldTask.Capacity;
        newTask.Complexity = oldTask.Complexity;
        newTask.Progress = oldTask.Progress;
        newTask.DeadlineTurn = oldTask.DeadlineTurn;
        newTask.Endless = oldTask.Endless;
        newTask.Active = oldTask.Active;
        newTask.Activated = oldTask.Activated;
        newTask.Visible = oldTask.Visible;

        newTask.TaskEffect = oldTask.TaskEffect;
        newTask.PassiveEffect = oldTask.PassiveEffect;


        newTask.FinalEventId = oldTask.FinalEventId;
        newTask.FailEventId = oldTask.FailEventId;
        newTask.CancelEventId = oldTask.CancelEventId;

        newTask.NotEnoughResourcesEventId = oldTask.NotEnoughResourcesEventId;

        newTask.TaskIconId = oldTask.TaskIconId;
        newTask.TaskBackgroundId = oldTask.TaskBackgroundId;
        newTask.TaskIconExtraText = oldTask.TaskIconExtraText;

        newTask.WorkerAnimationId = oldTask.WorkerAnimationId;
        newTask.WorkerBackgroundId = oldTask.WorkerBackgroundId;

        newTask.WorkerRequired = oldTask.WorkerRequired;

        newTask.MapObjectId = oldTask.MapObjectId;
        newTask.MapObjectSingle = oldTask.MapObjectSingle;
        newTask.TerrainId = oldTask.TerrainId;

        newTask.SocietyId = oldTask.SocietyId;

        newTask.Name = oldTask.Name;
        newTask.Description = oldTask.Description;

        newTask.SourceTypeId = oldTask.SourceTypeId;

        newTask.CalsatroId = oldTask.CalsatroId;

        newTask.IsImprovement = oldTask.IsImprovement;
        newTask.IsWonder = oldTask.IsWonder;
        newTask.IsStrategicResource = oldTask.IsStrategicResource;
        newTask.StrategicResourceExplored = oldTask.StrategicResourceExplored;

        newTask.DevelopmentLevel = oldTask.DevelopmentLevel;
        newTask.PassiveBonusModifier = oldTask.PassiveBonusModifier;
        newTask.StrategicResourceId = oldTask.StrategicResourceId;

        newTask.ExpeditionModifier = oldTask.ExpeditionModifier;
        newTask.ExpeditionBonusBuff = oldTask.ExpeditionBonusBuff;

        newTask.PriceModifier = oldTask.PriceModifier;
        newTask.DurationModifier = oldTask.DurationModifier;
        newTask.BonusModifier = oldTask.BonusModifier;
        newTask.ModifierModifiers = oldTask.ModifierModifiers;

        newTask.TargetImprovementId = oldTask.TargetImprovementId;

        newTask.TutorialTooltipText = oldTask.TutorialTooltipText;

        newTask.Prices = oldTask.Prices;
        newTask.Sources = oldTask.Sources;
        newTask.ModelID = oldTask.ModelID;
        newTask.PriceModifiers = oldTask.PriceModifiers;

        newTask.TemplateSourceState = se;

        // The position is taken before removal, so the restored context goes back into the same
        // slot and the cell's task order is kept.
        var taskIndx = cell.AssignedTasks.ToList().IndexOf(taskContext);
        cell.RemoveTask(taskContext);

        taskContext.SetTask(newTask);
        cell.InsertTask(taskContext, taskIndx);
        cell.AssignAfterRestore(taskContext);

        // After a restore the context is marked activated, whatever its earlier flag.
        if (!taskContext.Activated)
            taskContext.Activated = true;



        // For the wonder-progress task, the saved "_wonderId" variable is parsed as a Guid to find
        // the wonder model. That model's Id selects the quest event that gets this task as its
        // current wonder task.
        if (newTask.Name.Equals("task_wonder_progress_name", StringComparison.InvariantCultureIgnoreCase))
        {
            Events.WonderQuest wq;
            var index = ((Wonder)Model.GetByID(new Guid((string)(se.Variables["_wonderId"])))).Id;
            if (index.Equals("great_enclosure", StringComparison.InvariantCultureIgnoreCase))
            {
                wq = (Events.WonderQuest)GameContext.Current.Events["KhasekhemwyProject"];
            }
            else if (index.StartsWith("Sneferu_House_", StringComparison.InvariantCultureIgnoreCase))
            {
                wq = (Events.WonderQuest)GameContext.Current.Events["SnofruPlaces"];
            }
            else
            {
                // Other wonders use the globally stored in-progress quest id; when none is set,
                // the link is skipped.
                if (string.IsNullOrEmpty(Global.InProgressWonderQuestId))
                    return;

                wq = GameContext.Current.Events[Global.InProgressWonderQuestId] as Events.WonderQuest;
            }

            // Each early return in this block happens after the task is already restored, so only
            // the quest link is skipped; in the sandbox game mode it is never set.
            if (wq == null)
            {
                Debug.LogWarning("Event not found: " + Global.InProgressWonderQuestId);
                return;
            }

            if (Global.GameParamSelected("company_sandbox"))
            {
                return;
            }

            wq.CurrentWonderTask = newTask;
        }
    }

    /// <summary>
    /// Complexity and Capacity default to 1 before the queued actions run, so template calls
    /// override them. onInitialize runs last, so it can override anything the template set.
    /// </summary>
    public CellTask Create(Action<CellTask> onInitialize)
    {
        _task.Complexity = 1;
        _task.Capacity = 1;
        foreach (var action in this._initActions)
            action(_task);

        var initFunc = onInitialize ?? (t => { });
        initFunc(_task);

        return _task;
    }

    public TaskTemplate Complexity(int value)
    {
        this._initActions.Add(task => task.Complexity = value);
        return this;
    }

    public TaskTemplate Capacity(int value)
    {
        this._initActions.Add(task => task.Capacity = value);
        return this;
    }

    public TaskTemplate Name(string value)
    {
        this._initActions.Add(task => task.Name = value);
        return this;
    }

    public TaskTemplate Active(bool value)
    {
        this._initActions.Add(task => task.Active = value);
        return this;
    }

    public TaskTemplate IsImprovement()
    {
        this._initActions.Add(task => task.IsImprovement = true);
        return this;
    }

    public TaskTemplate IsWonder()
    {
        this._initActions.Add(task => task.IsWonder = true);
        return this;
    }

    public TaskTemplate IsStrategicResource()
    {
        this._initActions.Add(task => task.IsStrategicResource = true);
        return this;
    }

    public TaskTemplate Text(string value)
    {
        this._initActions.Add(task => task.Description = value);
        return this;
    }

    public TaskTemplate DynamicText(Func<CellTaskContext /*task that should be in progress*/, CellContext /*cell where task is assigned*/, string> value)
    {
        // A null delegate keeps the task's current DynamicText.
        this._initActions.Add(task => task.DynamicText = value ?? task.DynamicText);
        return this;
    }

    public TaskTemplate Characteristics(params CharacteristicType[] types)
    {
        // Appends one Characteristic per type to the task's existing list.
        this._initActions.Add(task => task.Characteristics.AddRange(types.Select(Characteristic.Create).ToArray()));
        return this;
    }

    public TaskTemplate TriggeredAbility(Action<TriggeredAbilityParameters> set)
    {
        // The callback fills fresh parameters each time Create runs, not when the template is
        // built.
        this._initActions.Add(task =>
        {
            var parameters = new TriggeredAbilityParameters();
            set(parameters);
            task.TriggeredAbilities.Add(new TriggeredAbility(parameters));
        });
        return this;
    }

    public TaskTemplate ActivatedAbility(Action<ActivatedAbilityParameters> set)
    {
        this._initActions.Add(task =>
        {
            var parameters = new ActivatedAbilityParameters();
            set(parameters);
            task.ActivatedAbilities.Add(new ActivatedAbility(parameters));
        });
        return this;
    }

    public TaskTemplate ActivatedAbilityForEach(Func<Action<ActivatedAbilityParameters>[]> get)
    {
        // Unlike ActivatedAbility, get is called right away while the template is built, and each
        // returned action becomes its own queued step that adds one ability.
        var actions = get();
        foreach (var set in actions)
        {
            this._initActions.Add(task =>
            {
                var parameters = new ActivatedAbilityParameters();
                set(parameters);
                task.ActivatedAbilities.Add(new ActivatedAbility(parameters));
            });
        }
        return this;
    }

    public TaskTemplate WithParameters(Action<TaskParameters> set)
    {
        // Every field listed is overwritten. Fields the callback leaves alone take the parameters
        // object's own values rather than keeping values from earlier steps.
        this._initActions.Add(task =>
        {
            var parameters = new TaskParameters();
            set(parameters);

            task.TaskIconId = parameters.TaskIconId;
            task.TaskBackgroundId = parameters.TaskBackgroundId;

            task.WorkerAnimationId = parameters.WorkerAnimationId;
            task.WorkerBackgroundId = parameters.WorkerBackgroundId;

            task.MapObjectId = parameters.MapObjectId;
            task.MapObjectSingle = parameters.MapObjectSingle;
            task.TerrainId = parameters.TerrainId;

            task.Endless = parameters.Endless;

            task.TaskEffect = parameters.TaskEffect;
            task.PassiveEffect = parameters.PassiveEffect;

            task.CancelableWhenEmpty = parameters.CancelableWhenEmpty;
            task.CancelableByImprovement = parameters.CancelableByImprovement;

            task.FinalEventId = parameters.FinalEventId;

            task.CalsatroId = parameters.CalsatroId;
        });
        return this;
    }

    public TaskTemplate AssignRule(Action<TaskAssignRule.Parameters> set)
    {
        this._initActions.Add(task =>
        {
            // Starts from GetDefaultCreateRule, so the callback only needs to change what differs
            // from a worker-required, always-true rule that resolves a CreateTaskEffect.
            var parameters = GetDefaultCreateRule();
            set(parameters);
            task.AssignRules.Add(new TaskAssignRule(parameters));
        });

        return this;
    }

    public TaskTemplate CancelRule(Action<TaskCancelRule.Parameters> set)
    {
        this._initActions.Add(task =>
        {
            // Cancel parameters have no defaults, so the callback has to set Effect before Cancel
            // can create one.
            var parameters = new TaskCancelRule.Parameters();
            set(parameters);
            task.CancelRules.Add(new TaskCancelRule(parameters));
        });

        return this;
    }

    public TaskTemplate RemovedRule(Action<TaskRemovedRule.Parameters> set)
    {
        this._initActions.Add(task =>
        {
            // Removed-rule parameters start with an always-true condition.
            var parameters = new TaskRemovedRule.Parameters();
            set(parameters);
            task.RemovedRules.Add(new TaskRemovedRule(parameters));
        });

        return this;
    }

    private TaskAssignRule.Parameters GetDefaultCreateRule()
    {
        return new TaskAssignRule.Parameters
        {
            WorkerRequired = true,
            Condition = (task, context) => true,
            Effect = () => new CreateTaskEffect()
        };
    }

    /// <summary>
    /// Pairs an assign-time triggered ability with a removal rule that applies the opposite change,
    /// both only for cells that have a society. Assigning and later removing the task therefore
    /// cancel out. Example: modifier 0.2 resolves the grow effect with 0.2 on assign and -0.2 on
    /// removal. With modifyCellPopulation, a cell population modifier of 0.2 is added and later
    /// removed instead.
    /// </summary>
    public TaskTemplate ModifySocietyPopulation(float modifier, bool modifyCellPopulation = false)
    {
        _initActions.Add(task =>
        {
            var parameters = new TriggeredAbilityParameters();
            parameters.Condition = _ => _.HasSociety;
            if (!modifyCellPopulation)
            {
                parameters.Effect = () => new ModifySocietyPopulatonGrowEffect(modifier);
            }
            else
            {
                parameters.Effect = () => new ActionOnResolveEffect(ctx => ctx.AddPopulationModifier(modifier));
            }
            parameters.AddTimingRule(new DefaultExpiredOnAssign());

            task.TriggeredAbilities.Add(new TriggeredAbility(parameters));
        });

        _initActions.Add(task =>
        {
            var parameters = new TaskRemovedRule.Parameters();
            parameters.Condition = _ => _.HasSociety;
            if (!modifyCellPopulation)
            {
                parameters.Effect = () => new ModifySocietyPopulatonGrowEffect(-modifier);
            }
            else
            {
                parameters.Effect = () => new ActionOnResolveEffect(ctx => ctx.RemovePopulationModifier(modifier));
            }

            task.RemovedRules.Add(new TaskRemovedRule(parameters));
        });

        return this;
    }

    /// <summary>
    /// Same pairing, with a caller-supplied condition for both sides. Each side checks the
    /// condition when it runs, so the inverse fires only if the condition still holds at removal.
    /// </summary>
    public TaskTemplate ModifySocietyPopulation(float modifier,System.Func<CellContext, bool> Condition)
    {
        _initActions.Add(task =>
        {
            var parameters = new TriggeredAbilityParameters();
            parameters.Condition = Condition;
            parameters.Effect = () => new ModifySocietyPopulatonGrowEffect(modifier);
            parameters.AddTimingRule(new DefaultExpiredOnAssign());

            task.TriggeredAbilities.Add(new TriggeredAbility(parameters));
        });

        _initActions.Add(task =>
        {
            var parameters = new TaskRemovedRule.Parameters();
            parameters.Condition = Condition;
            parameters.Effect = () => new ModifySocietyPopulatonGrowEffect(-modifier);

            task.RemovedRules.Add(new TaskRemovedRule(parameters));
        });

        return this;
    }
}

public class TaskTemplateSourceState
{
    public string TemplateTypeName;
    public Dictionary<string, object> Variables = new Dictionary<string, object>();

    /// <summary>
    /// Records the assembly-qualified name so that Type.GetType in RestoreTask can resolve the
    /// source type from any assembly.
    /// </summary>
    public TaskTemplateSourceState(TaskTemplateSource obj)
    {
        this.TemplateTypeName = obj.GetType().AssemblyQualifiedName;
    }

    /// <summary>
    /// Json.NET calls this when deserializing: it matches the parameter to TemplateTypeName and
    /// then fills Variables.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    TaskTemplateSourceState(string templateTypeName)
    {
        this.TemplateTypeName = templateTypeName;
    }
}

public abstract class TaskTemplateSource
{
	public abstract TaskTemplate CreateTemplate();
	/// <summary>
	/// Returns a new TaskTemplate on each read, so each template built from it owns its own task
	/// object.
	/// </summary>
	public static TaskTemplate Template { get { return new TaskTemplate(); } }

	/// <summary>
	/// Uses the static overload with no callback and onTop false.
	/// </summary>
	public void CreateTaskFrom(CellContext cell)
	{
		TaskTemplate.CreateTaskFrom(this, cell);
	}

    public abstract TaskTemplateSourceState GetState();
    public abstract void SetState(TaskTemplateSourceState state);
}
