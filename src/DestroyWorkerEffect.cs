/*
 * Removes a number of workers from the target cell, or from the source cell when there is no
 * target, optionally killing them globally, and may show a notification. The onAssing flag
 * suppresses the camera movement and the per-kill cell callback.
 */
using UnityEngine;

public class DestroyWorkerEffect : Effect
{
    private readonly int _workerAmount;
    private readonly bool _kill;
    private string _notification;
    private string _iconId;
    private string _iconBackground;
    private bool _onAssing;

    public DestroyWorkerEffect(
        int count = 1,
        bool kill = false,
        bool onTarget = false,
        bool onAssing = false,
        string notification = "",
        string iconId = "",
        string iconBackground = "work_brown")
    {
        _workerAmount = count;
        _kill = kill;
        _notification = notification;
        _iconId = iconId;
        _iconBackground = iconBackground;
        _onAssing = onAssing;
    }

    protected override void ResolveEffect()
    {
        Debug.LogWarning("Destroy worker effect: " + _workerAmount);
        // The text and the icon must both differ from the empty string for a notification to show.
        var showNotification = _notification != string.Empty && _iconId != string.Empty;
        var cell = Source.Cell;

        if (Target != null)
        {
            cell = Target.Cell;
        }

        if(!_onAssing)
            MapDragController.Instance.LookToAsync(cell);

        // Example: count 2 with kill set removes two workers and calls KillWorker twice.
        for (int i = 0; i < _workerAmount; i++)
        {
            cell.RemoveWorker();

            if (_kill)
            {
                GameContext.Current.KillWorker();
                if (!_onAssing)
                    cell.InvokeKilled(null);
            }
        }
        if (showNotification)
        {
            UserInterfaceProvider.AddNotification(cell, _iconId, _iconBackground, string.Empty, _notification);
        }
    }
}
