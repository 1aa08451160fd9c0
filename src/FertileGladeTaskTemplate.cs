/// <summary>
/// Runs a permanent fertile-glade task that needs no worker, cannot be placed on river or wadi
/// landscapes, ends when an improvement is built, and can be ended early with a gather ability. The
/// template adds no resource modifier of its own, and it keeps no state.
/// </summary>
public class FertileGladeTaskTemplate : TaskTemplateSource
{
    public const float FoodBonus = 8;

    public override TaskTemplate CreateTemplate()
    {
        return
            Template.Name("task_fertileglade_name")
                .DynamicText((ctx, cell) => LocalizationManager.Get("task_fertileglade_text"))
                .AssignRule(p =>
                {
                    p.WorkerRequired = false;
                    // Assignment is refused on river and wadi landscapes. Every other landscape is
                    // allowed.
                    p.Condition = (task, cell) => cell.CellLandscape.ID != "h_river" && cell.CellLandscape.ID != "h_wadi";
                })
                .WithParameters(p =>
                {
                    p.Endless = true;
                    p.CancelableWhenEmpty = false;
                    // Building an improvement cancels this task, and the cancel rule below then
                    // notifies the player.
                    p.CancelableByImprovement = true;
                    p.TaskIconId = "icon_fruits";
                    p.TaskBackgroundId = "work_green";
                })
                .CancelRule(p =>
                {
                    // The notice shows the task's localized name inside the generic
                    // cancelled-by-improvement message.
                    p.Effect = () => new SendNotificationEffect(LocalizationManager.Get("task_simple_improvement_canceled_text", LocalizationManager.Get("task_fertileglade_name")),
                        "icon_fruits", "menu_red");
                })
                .ActivatedAbility(p =>
                {
                    p.Name = "ability_fertileglade_gather_name";

                    // The gather text gets FoodBonus (8) and the number 3 as its arguments. The
                    // effect itself only removes the task.
                    p.DynamicText = context => $"{LocalizationManager.Get("task_exterminate_fertileglade_text", FoodBonus, 3)}" + LocalizationManager.Get("tooltip_stop_production_text");
                    p.Effect = () => new ExterminateTaskEffect("task_fertileglade_name");
                })
                ;
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
