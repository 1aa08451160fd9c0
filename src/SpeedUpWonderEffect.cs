 /*
  * Toggles speed-up on the source cell's in-progress wonder task. A duration modifier above 1
  * resets both modifiers to 1 and unregisters the wonder; otherwise they become 2 and 2.2 and the
  * wonder is registered. Productivity is then recomputed for the cell's workers.
  */
 using System.Collections;using System.Collections.Generic;public class SpeedUpWonderEffect : Effect
 {
	private readonly string _wonderId;
	public SpeedUpWonderEffect(string wonderId)
	{
		_wonderId = wonderId;
	}

	protected override void ResolveEffect()
	{
		var wonderTask = Source.Cell.FindTask(WonderInProgressTaskTemplate.TaskName);
		if (wonderTask == null)
		{
			UnityEngine.Debug.LogError("Task not found: task_wonder_progress_name at " +  Source.Cell.ID);
			return;
		}

		if (wonderTask.DurationModifier > 1f)
		{
            wonderTask.DurationModifier = 1f;
            wonderTask.PriceModifier = 1f;
            Global.RemoveSpeedUpWonder(_wonderId);
		}
		else
		{
		    wonderTask.DurationModifier = 2f;
            wonderTask.PriceModifier = 2.2f;
		    Global.AddSpeedUpWonder(_wonderId);
		}

	    wonderTask.UpdateProductivity(Source.Cell.WorkersCount);
	}
}
