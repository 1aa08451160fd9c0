/*
 * Cancels the first task on the source cell flagged with TaskEffect, then runs the completion
 * callback and notifies game subscribers. An optional notification is added whether or not such a
 * task was found.
 */
using System;
using System.Linq;

public class RemoveActiveTaskEffect : Effect
{
    private readonly Action<CellContext> _onCompleted;
    private string _notification;
    private string _iconId;
    private bool _immediately;
    private string _iconBackground;

    public RemoveActiveTaskEffect(Action<CellContext> onCompleted = null, bool immediately = true, string notification = "", string iconId = "", string iconBackground = "menu_gray")
    {
        _notification = notification;
        _iconId = iconId;
        // A null callback becomes a no-op, so ResolveEffect can call it without a check.
        _onCompleted = onCompleted ?? (cell => { });
        _immediately = immediately;
        _iconBackground = iconBackground;
    }

    protected override void ResolveEffect()
    {
        var targetTask = Source.Cell.AssignedTasks.FirstOrDefault(x => x.TaskEffect);
        if (targetTask != null)
        {
            Source.Cell.CancelTask(targetTask,false, _immediately);
                
            _onCompleted(Source.Cell);

            GameContext.Current.NotifySubscribers();
        }
        // Both text and icon must be non-empty, so the default empty strings show nothing.
        if (_notification != string.Empty && _iconId != string.Empty)
        {
            UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _iconBackground, string.Empty, _notification);
        }
    }
}
