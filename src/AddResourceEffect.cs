/*
 * Adds amounts directly to global resource counts, either for a dictionary of resources or for a
 * single named resource, optionally scaled by the source cell's worker count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class AddResourceEffect : Effect
{
    private string _resourceName;
    private float _amount;
    private bool _applyWorker;
    private Dictionary<string, float> _resources;

    public AddResourceEffect(Dictionary<string, float> resources, bool applyWorker = true)
    {
        _resources = resources;
        _applyWorker = applyWorker;
    }

    public AddResourceEffect(float amount, string resourceName, bool applyWorker = true)
    {
        _amount = amount;
        _resourceName = resourceName;
        _applyWorker = applyWorker;
    }

    protected override void ResolveEffect()
    {
        // A non-empty dictionary takes priority and returns early; otherwise the single-resource
        // fields are used.
        if (_resources != null && _resources.Count > 0)
        {
            foreach (var pair in _resources)
            {
                // With workers applied, a value of 2 on a cell with 3 workers adds 6; without, it
                // adds 2.
                if (_applyWorker)
                    GameContext.Current.ResourcesContext[pair.Key].Count += pair.Value * Source.Cell.WorkersCount;
                else
                    GameContext.Current.ResourcesContext[pair.Key].Count += pair.Value;
            }
            return;
        }

        if (_applyWorker)
            GameContext.Current.ResourcesContext[_resourceName].Count += _amount * Source.Cell.WorkersCount;
        else
            GameContext.Current.ResourcesContext[_resourceName].Count += _amount;
    }
}
