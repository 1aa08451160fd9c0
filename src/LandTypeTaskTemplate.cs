
/// <summary>
/// Defines an endless, worker-free passive task that describes a cell's land. Its text joins the
/// land type's localized name and description, a nothing-to-build-or-demolish note and the cell's
/// land bonus text into one localized string. It is assigned only to cells whose landscape ID is
/// h_river or h_wadi. Its single triggered ability has empty text and an empty CompoundEffect, so
/// it changes nothing. It keeps no fields, so its saved state is empty and SetState restores
/// nothing.
/// </summary>
public class LandTypeTaskTemplate : TaskTemplateSource {
    public const string TaskName = "task_land_type_name";

    public override TaskTemplate CreateTemplate() {
        return Template.Name(TaskName)
            .DynamicText((task, cell) => {
                var landType = cell.CellLandType;
                var name = LocalizationManager.Get(landType.Name);
                var description = LocalizationManager.Get(landType.Description);
                var bonusText = LocalizationManager.Get("task_improvements_nothing_to_build_or_demolish_text");
                var bonuses = cell.GetBonusTextForLand();
                return LocalizationManager.Get("task_improvements_land_text", name, description, bonusText, bonuses);
            })
            .AssignRule(p => {
                p.WorkerRequired = false;
                p.Condition = (task, cell) => cell.CellLandscape.ID == "h_river" || cell.CellLandscape.ID == "h_wadi";
            })
            .WithParameters(p => {
                p.CancelableWhenEmpty = false;
                p.Endless = true;
                p.PassiveEffect = true;
                p.TaskIconId = "icon_building";
                p.TaskBackgroundId = "work_blue";
            })
            .TriggeredAbility(p => {
                p.Text = string.Empty;
                p.Effect = () => new CompoundEffect();
            });
    }

    public override TaskTemplateSourceState GetState() {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state) {
    }
}
