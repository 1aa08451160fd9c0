/*
 * Logs a message, notifies game subscribers and creates a quarantine-disease task on the source
 * cell whose complexity is the source task's remaining work.
 */
using Newtonsoft.Json;

public class AttackCrocodileEffect : Effect
{
    public AttackCrocodileEffect()
    {
    }

    protected override void ResolveEffect()
    {
        UnityEngine.Debug.LogError("Attack crocodile effect");
        GameContext.Current.NotifySubscribers();

        TaskTemplate.CreateTaskFrom<QuarantineDiseaseTaskTemplate>(Source.Cell, (task) =>
        {
            task.Complexity = Source.Task.Complexity - Source.Task.Progress;
        });
    }
}
