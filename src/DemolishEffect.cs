/*
 * Hands demolition of the target cell's last improvement to the RandomFireRuinsCreated game event:
 * it writes the improvement name and the notification details into that event and runs it on the
 * target cell. A missing target or improvement logs a warning and does nothing.
 */
using Newtonsoft.Json;
using UnityEngine;

public class DemolishEffect : Effect
{
    private readonly string _notification;
    private readonly string _iconId;
    private readonly string _iconBackground;

    public DemolishEffect(
        string notification = "",
        string iconId = "",
        string iconBackground = "work_brown")
    {
        _notification = notification;
        _iconId = iconId;
        _iconBackground = iconBackground;
    }

    protected override void ResolveEffect()
    {
        if (Target == null)
        {
            UnityEngine.Debug.LogWarning("Demolish effect: has no target.");
            return;
        }

        CellContext cell = Target.Cell;
        CellTaskContext improvement = Target.Cell.GetLastImprovement();

        if (improvement == null)
        {
            UnityEngine.Debug.LogWarning("Improvement null for demolish effect ");
            return;
        }

        // All four values are written to the event before it runs on the cell.
        GameContext.Current.Events["RandomFireRuinsCreated"].Set("ImprovementName", improvement.Name);
        GameContext.Current.Events["RandomFireRuinsCreated"].Set("Notification", _notification);
        GameContext.Current.Events["RandomFireRuinsCreated"].Set("IconId", _iconId);
        GameContext.Current.Events["RandomFireRuinsCreated"].Set("IconBackground", _iconBackground);

        GameContext.Current.RunEvent("RandomFireRuinsCreated", cell);
    }
}
