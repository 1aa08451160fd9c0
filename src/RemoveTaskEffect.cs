/*
 * Cancels the first task on the source cell whose name matches the given one, then calls back with
 * the cell and the cancelled task and notifies subscribers. When no task matches, it returns
 * before any notification is shown.
 */
using System;
using System.Linq;

public class RemoveTaskEffect : Effect
{
    private readonly string _targetTask;
    private readonly Action<CellContext, CellTaskContext> _onCompleted;
    private string _notification;
    private string _iconId;
    private bool _immediately;
    private bool _removeWorker;
    private string _iconBackground;
    private bool _skipAbilities;

    public RemoveTaskEffect(string taskName, Action<CellContext, CellTaskContext> onCompleted = null, bool immediately = true, string notification = "", string iconId = "", string iconBackground = "menu_gray", bool removeWorker = false, bool skipAbilities = false)
    {
        _targetTask = taskName;
        _notification = notification;
        _iconId = iconId;
        // Null becomes a no-op, so the callback can be invoked without a check.
        _onCompleted = onCompleted ?? ((cell, task) => { });
        _immediately = immediately;
        _iconBackground = iconBackground;
        _removeWorker = removeWorker;
        _skipAbilities = skipAbilities;
    }

    protected override void ResolveEffect()
    {
        var targetTask = Source.Cell.AssignedTasks.FirstOrDefault(x => x.Name == _targetTask);
        if (targetTask != null)
        {
            // skipAbilities is passed on as disableTasksRefresh, while removeWorker and
            // immediately are forwarded unchanged.
            Source.Cell.CancelTask(targetTask, _removeWorker, _immediately, disableTasksRefresh: _skipAbilities);

            _onCompleted(Source.Cell, targetTask);

            GameContext.Current.NotifySubscribers();
        }
        else
        {
            return;
        }
        // Needs non-empty text, a non-empty icon and an explored cell.
        if (_notification != string.Empty && _iconId != string.Empty && Source.Cell.IsExplored)
        {
            UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _iconBackground, string.Empty, _notification);
        }
    }
}
