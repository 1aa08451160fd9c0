/// <summary>
/// Defines an endless petroglyph task that offers two choices. Learning adds the per-turn culture
/// bonus to culture, and worshipping adds the general cult cost to authority. Each choice shows a
/// notification with the amount and the resource icon, then cancels the petroglyph task, so only
/// one choice can be taken.
/// </summary>
public class PetroglyphTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_egypt_petroglyph_name";

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .Text(LocalizationManager.Get("task_egypt_petroglyph_text"))
            .WithParameters(p =>
            {
                p.Endless = true;
                p.CancelableWhenEmpty = false;
                p.TaskIconId = "icon_petroglyph";
                p.TaskBackgroundId = "work_green";
            })
            .AssignRule(p =>
            {
                p.WorkerRequired = false;
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_petroglyph_learn";
                // The format "0.#" prints at most one decimal place: 2.5 shows as 2.5 and 3 shows
                // as 3.
                p.DynamicText = source => LocalizationManager.Get("ability_petroglyph_learn_text", Global.GetCultureBonusByTurn().ToString("0.#"));
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        // The amount is taken from Global separately for the notification and for
                        // the resource change.
                        UserInterfaceProvider.AddNotification(cell, "icon_petroglyph", "menu_green", string.Empty, LocalizationManager.Get("ability_petroglyph_removed", Global.GetCultureBonusByTurn(), Consts.Resource.ResourceToIcon["culture"]), 1, true);
                        GameContext.Current.ResourcesContext["culture"].Count += Global.GetCultureBonusByTurn();
                        var task = cell.FindTask(TaskName);
                        // Cancelling the task here removes it, so the other ability can no longer
                        // be used.
                        cell.CancelTask(task);
                    });
                };
            })
            .ActivatedAbility(p => 
            {
                p.Name = "ability_petroglyph_worship";
                // This is the same figure that the effect later adds to authority.
                p.DynamicText = source => LocalizationManager.Get("ability_petroglyph_worship_text", Global.GetGeneralCultMaatCost().ToString("0.#"));
                p.Effect = () =>
                {
                    return new ActionOnResolveEffect(cell =>
                    {
                        UserInterfaceProvider.AddNotification(cell, "icon_petroglyph", "menu_green", string.Empty, LocalizationManager.Get("ability_petroglyph_removed", Global.GetGeneralCultMaatCost(), Consts.Resource.ResourceToIcon["authority"]), 1, true);
                        // Authority gains GetGeneralCultMaatCost rather than losing it.
                        GameContext.Current.ResourcesContext["authority"].Count += Global.GetGeneralCultMaatCost();
                        var task = cell.FindTask(TaskName);
                        cell.CancelTask(task);
                    });
                };
            });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
