/// <summary>
/// Adds a fixed number of people to the game population for a named task in the source cell, then
/// cancels that task, passing on whether its workers are removed. If the task is missing, nothing
/// changes. Only the savages task posts a notification.
/// </summary>
public class WorkerBonusEffect : Effect
{
    private int _workersToAdd;
    private bool _removeWorkers;
    private string _taskName;

    public WorkerBonusEffect(int workersToAdd, string taskName, bool removeWorkers = true)
    {
        _workersToAdd = workersToAdd;
        _taskName = taskName;
        _removeWorkers = removeWorkers;
    }
    
    protected override void ResolveEffect()
    {
        var task = Source.Cell.FindTask(_taskName);

        if(task == null)
        {
            UnityEngine.Debug.LogError("Can't find task " + _taskName);
            return;
        }

        GameContext.Current.Population += _workersToAdd;

        Source.Cell.CancelTask(task, _removeWorkers, true);

		if (_taskName == "task_savages_name")
		{
			UserInterfaceProvider.AddNotification(Source.Cell, "icon_savages", "menu_green", string.Empty, LocalizationManager.Get("task_savages_completed", _workersToAdd));
		}
    }
}
