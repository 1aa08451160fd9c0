/*
 * Creates a cure-disease task on the source cell whose complexity equals the source task's
 * remaining work, then notifies subscribers.
 */
using Newtonsoft.Json;

public class CureDiseaseEffect : Effect
{
    public CureDiseaseEffect()
    {
    }

    protected override void ResolveEffect()
    {
        TaskTemplate.CreateTaskFrom<CureDiseaseTaskTemplate>(Source.Cell, (task) =>
        {
            task.Complexity = Source.Task.Complexity - Source.Task.Progress;
        });

        GameContext.Current.NotifySubscribers();
    }
}
