/*
 * Speeds up the source cell's in-progress wonder at the cost of a worker. Only when every resource
 * can cover its price times the cost modifier are those amounts deducted. A worker is then removed
 * and killed, and the task's complexity drops by the given turns. Killed workers are counted per
 * wonder, and an achievement is set from four onward.
 */
using System.Linq;

public class GoAllOutWonderEffect : Effect
{
    private readonly int _turns;
    private readonly int _workerCost;
    private readonly float _costModifier;
    private readonly string _wonderId;
	public GoAllOutWonderEffect(string wonderId, int turns, int workerCost, float costModifier)
    {
        _turns = turns;
        _workerCost = workerCost;
        _costModifier = costModifier;
        _wonderId = wonderId;
    }

    protected override void ResolveEffect()
    {
        var wonderTask = Source.Cell.FindTask(WonderInProgressTaskTemplate.TaskName);
        if (wonderTask == null)
        {
            UnityEngine.Debug.LogError("Task not found: task_wonder_progress_name at " + Source.Cell.ID);
            return;
        }

        // Prices are negative. For example, a price of -100 with modifier 0.5 needs 50 in stock,
        // and any shortfall cancels the whole effect.
        if (wonderTask.Prices.Any(x => GameContext.Current.ResourcesContext[x.Key].Count < -x.Value * _costModifier))
            return;

        foreach (var price in wonderTask.Prices)
        {
            var cost = -price.Value * _costModifier;
            // Deducts the same amount that was checked above.
            GameContext.Current.ResourcesContext[price.Key].Count -= cost;
        }

        Source.Cell.RemoveWorker();
        Source.Cell.InvokeKilled();
        GameContext.Current.KillWorker ();

		wonderTask.Complexity -= _turns;

        if (Global.GlobalsEvent.KilledWorkersPerPyramid.ContainsKey(_wonderId))
        {
            Global.GlobalsEvent.KilledWorkersPerPyramid[_wonderId]++;
            // Uses at least four, so the achievement call repeats on each later kill for that
            // wonder.
            if (Global.GlobalsEvent.KilledWorkersPerPyramid[_wonderId] >= 4)
            {
                SteamWrapper.SetAchievement("BUILD_SPEEDUP");
            }
        }
        else
        {
            // The first kill for a wonder starts its count at 1.
            Global.GlobalsEvent.KilledWorkersPerPyramid.Add(_wonderId, 1);
        }        
	}
}
