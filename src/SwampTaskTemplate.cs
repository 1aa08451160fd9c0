
/// <summary>
/// Defines an endless, worker-free swamp task for cells whose land type ID is e_swamp_gathering or
/// e_swamp_hunting; its text is fixed at template creation and shows a +0.1 food bonus. On assign,
/// a CompoundEffect creates the task. Then, if tech_public_works is still unexplored, it registers
/// the new task as a dependency of that tech; creation comes first so that FindTask can return it.
/// The clear ability runs ClearLandEffect with a duration of 4. It is usable only once that tech is
/// explored, and until then its text appends a tech requirement line. No fields are kept, so the
/// state is empty.
/// </summary>
public class SwampTaskTemplate : TaskTemplateSource {
    public const string TaskName = "task_swamp_name";
    private const int TaskDuration = 4;
    private const float FoodBonus = 0.1f;

    public override TaskTemplate CreateTemplate() {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_swamp_text",
                string.Format("+{0} <icon={1}/>", FoodBonus.ToString("0.#"), "spike")))
            .AssignRule(p => {
                p.WorkerRequired = false;
                p.Condition = (task, cell) => {
                    return cell.CellLandType.ID == "e_swamp_gathering"
                        || cell.CellLandType.ID == "e_swamp_hunting";
                };
                p.Effect = () => new CompoundEffect(
                    new CreateTaskEffect(),
                    new ActionOnResolveEffect(cell => {
                        if (!GameContext.Current.Techs["tech_public_works"].Explored) {
                            var tech = GameContext.Current.Techs["tech_public_works"];
                            var task = cell.FindTask(SwampTaskTemplate.TaskName);
                            tech.AddDependecy(task);
                        }
                    }));
            })
            .WithParameters(p => {
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.TaskIconId = "icon_swamp_2";
                p.TaskBackgroundId = "work_red";
            })
            .ActivatedAbility(p => {
                p.Name = "ability_swamp_clear_name";
                p.DynamicText = source =>
                {
                    var techRequired = string.Empty;
                    if (!GameContext.Current.Techs["tech_public_works"].Explored) {
                        techRequired = string.Format("\n{0}", LocalizationManager.Get("ui_tech_requirements",
                            GameContext.Current.Techs["tech_public_works"].Name));
                    }

                    return LocalizationManager.Get("improvement_swamp_clear_description",
                        LocalizationManager.Get("ability_swamp_clear_name"),
                        TaskDuration,
                        LocalizationManager.Get("tooltip_stop_production_text") + techRequired);
                };
                p.Effect = () => new ClearLandEffect("ability_swamp_clear_name", TaskDuration);
                p.Condition = cell => GameContext.Current.Techs["tech_public_works"].Explored;
            });
    }

    public override TaskTemplateSourceState GetState() {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state) {
    }
}
