/// <summary>
/// Defines an endless, workerless task for thicket or wildgrove land that advertises a production
/// bonus and offers a clear-land ability, usable only once tech_public_works is explored. While
/// that tech is unexplored, placing the task registers it as a dependency of the tech. It keeps no
/// saved state.
/// </summary>
public class WildgroveTaskTemplate : TaskTemplateSource
{
    public static readonly int ProductionAmount = 5;
    public const string TaskName = "task_wildgrove_name";
    public const int Duration = 4;
    private const float ProductionBonus = 0.1f;

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_wildgrove_text", 
                $"+{ProductionBonus.ToString("0.#")} <icon={"hammer"}/>")).AssignRule(p =>
            {
                p.WorkerRequired = false;
                // Only these two land type ids accept the task.
                p.Condition = (task, cell) => cell.CellLandType.ID == "e_thicket" || cell.CellLandType.ID == "e_wildgrove";
                p.Effect = () => new CompoundEffect(new CreateTaskEffect(),
                    new ActionOnResolveEffect(cell =>
                    {
                        // Links the placed task to the unexplored tech as a dependency; when the
                        // tech is already explored, nothing is linked.
                        if (!GameContext.Current.Techs["tech_public_works"].Explored)
                        {
                            var techContext = GameContext.Current.Techs["tech_public_works"];
                            var taskContext = cell.FindTask(TaskName);
                            
                            techContext.AddDependecy(taskContext);
                        }
                    }));
            })
            .WithParameters(p =>
            {
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.TaskIconId = "icon_wildgrove";
                p.TaskBackgroundId = "work_red";
            }).ActivatedAbility(p =>
            {
                p.Name = "ability_thicket_clear_name";
                p.DynamicText = source =>
                {
                    var techRequireDescription = string.Empty;
                    if (!GameContext.Current.Techs["tech_public_works"].Explored)
                    {
                        // The requirement line starts with a newline so it sits under the
                        // description, and it stays empty once the tech is explored.
                        techRequireDescription = string.Format("\n{0}",
                            LocalizationManager.Get("ui_tech_requirements",
                                GameContext.Current.Techs["tech_public_works"].Name));
                    }
                    return
                        LocalizationManager.Get("improvement_thicket_clear_description",
                            LocalizationManager.Get("ability_thicket_clear_name"),
                            ProductionAmount, Duration, LocalizationManager.Get("tooltip_stop_production_text") + techRequireDescription);
                };
                // Clearing runs for Duration (4) turns, the same number shown in the text
                // alongside ProductionAmount 5.
                p.Effect = () => new ClearLandEffect("ability_thicket_clear_name", Duration);
                p.Condition = cell => GameContext.Current.Techs["tech_public_works"].Explored;
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // No state
    }
}
