/*
 * Refreshes society taxes for the source cell when it has a known society and its society task.
 * The triggering task's source type is set from the society's control, then society tasks, cell
 * productivity and subscribers are notified.
 */
using UnityEngine;
using Newtonsoft.Json;

public class UpdateSocietyTaxesEffect : Effect
{
    public UpdateSocietyTaxesEffect()
    {
		
	}

    protected override void ResolveEffect()
    {
		if (!Source.Cell.HasSociety)
			return;

		if (!GameContext.Current.Societies.ContainsKey (Source.Cell.SocietyId))
			return;

		var society = GameContext.Current.Societies [Source.Cell.SocietyId];
		var taxesTask = Source.Cell.FindTask (CreateSocietyTaskTemplate.TaskName);

		if (taxesTask == null) {
			UnityEngine.Debug.LogError ("Failed to update prodictivity, missing society task");
			return;
		}

        Source.Task.SourceTypeId = SocietyController.GetSourceTypeByControl(society, Source.Cell);
        society.NotifySocietyTasks();
        Source.Cell.UpdateProductivity();
        Source.Cell.NotifySubscribers();
    }
}
