using UnityEngine;

/// <summary>
/// После выполнения задания добавить еду в ResourceContext
/// </summary>
public class ExterminateAntelopeEffect : Effect
{
    public ExterminateAntelopeEffect()
    {
    }

    protected override void ResolveEffect()
    {
        Debug.LogError("Exterminate antelope effect");
        // Food gained equals the work left on this task: complexity 6 with progress 2 gives 4
        // food.
        GameContext.Current.ResourcesContext["food"].Count += Source.Task.Complexity - Source.Task.Progress;
    }
}
