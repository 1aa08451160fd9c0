/*
 * Defines a worker task that colonizes a not-yet-colonized society. When it resolves, it marks the
 * society colonized and controlled, sets relationship to 100, refreshes the cell's resources and
 * posts a notification. GetTaskDescription builds the income preview from the society's task
 * output scaled by inefficiency. With active false it shows the full duration instead of the turns
 * remaining. The society and cell are persisted by id.
 */
using System.Text;

public class ColonizeSocietyTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_colonize_society_name";
    private SocietyContext _society;
    private CellContext _cell;

    public ColonizeSocietyTaskTemplate(SocietyContext societyContext, CellContext cell)
    {
        _society = societyContext;
        _cell = cell;
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName).Complexity(GetDuration(_cell))
            .DynamicText((ctx, cell) => GetTaskDescription(true, _society, _cell))
            .WithParameters(p =>
            {
                p.TaskEffect = true;
                p.CancelableWhenEmpty = true;
                p.TaskBackgroundId = "work_gold";
                p.TaskIconId = "icon_legs";
                p.WorkerAnimationId = "work_man_negotiation";
            })
            .AssignRule(p => { p.WorkerRequired = true; })
            .TriggeredAbility(p =>
            {
                // The condition reads the stored society rather than the cell argument, and the
                // effect clears NonColonized, so the condition is false once it has resolved.
                p.Condition = cell => _society.NonColonized;
                p.Effect = () => new ActionOnResolveEffect(() =>
                {
                    _society.NonColonized = false;
                    _society.ControlType = SocietyControlType.Controlled;
                    _society.PlayerRelationship().SetLevelSilent(100f);
                    _society.UpdateCellResources(_cell);
                    UserInterfaceProvider.AddNotification(_cell, "icon_legs", "menu_green", string.Empty,
                        LocalizationManager.Get("ability_society_colonize_notification", Global.GetRegionName(_cell.ID)));
                });
            });
    }

    public static string GetTaskDescription(bool active, SocietyContext society, CellContext cell)
    {
        var resources = society.CollectResourcesFromAllTasks(true);
        var text = new StringBuilder();
        var zero = true;
        var inef = GameContext.Current.GetEvent<Events.Inefficiency>().GetDebuffModifier(1);
        foreach (var resourceKeyValue in resources)
        {
            // Each amount is scaled by the inefficiency debuff before the 0.1 cutoff, e.g. 2 food
            // at 0.8 shows +1.6, while 0.1 at 0.8 is dropped.
            var value = resourceKeyValue.Value * inef;
            if (value < 0.1f)
            {
                continue;
            }

            zero = false;
            text.Append(string.Format("+{0} <icon={1}/> ", value.ToString("0.#"), Consts.Resource.ResourceToIcon[resourceKeyValue.Key]));
        }
        if (!zero)
        {
            // Removes the trailing space left by the last entry; with no entries, taxes stays
            // empty and nothing is trimmed.
            text.Length--;
        }
        var taxes = zero ? string.Empty : LocalizationManager.Get("dialogue_join_society_message_income_taxes", text);
        // An active task reports its own remaining turns, while an inactive preview shows the full
        // duration from GetDuration.
        var duration = active ? Global.GetTurnsLeftString(cell.FindTask(TaskName)) : Global.GetTurnsLeftString(GetDuration(cell));
        var nameAddKey = active ? "ability_society_colonize_active" : "ability_society_colonize_begin";
        
        return LocalizationManager.Get(nameAddKey, taxes, duration);
    }

    public static int GetDuration(CellContext cell)
    {
        // Threat level adds turns to a base of 3, e.g. threat 2 gives 5; the value is fixed when
        // the template is built.
        return 3 + cell.ThreatLevel;
    }

    public override TaskTemplateSourceState GetState()
    {
        var state = new TaskTemplateSourceState(this);
        state.Variables["_societyId"] = _society.SocietyId;
        state.Variables["_cellId"] = _cell.ID;
        return state;
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
        _cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
    }
}
