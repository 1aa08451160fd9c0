/*
 * Base for all effects: Initialize stores a source and targets, and Resolve runs the subclass's
 * ResolveEffect. Effects order among queue lockers by sortingOrder.
 */
using System;
using System.Linq;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;

public class EffectParameters
{
    public IEffectSource Source;
    public IEnumerable<ITarget> Targets;
}

public abstract class Effect : IQueueLocker
{
    public delegate Effect Create();

    public IEffectSource Source { get; private set; }
    public IEnumerable<ITarget> Targets { get; private set; }

    [JsonIgnore]
    public ITarget Target
    {
        get 
        {
            if (Targets.Any())
                return Targets.First();

            return null;
        }
    }

    public virtual void Initialize(EffectParameters p)
    {
        Source = p.Source;
        // Null targets become an empty sequence, so Target returns null instead of failing;
        // Initialize must run before Target or Resolve use these fields.
        Targets = p.Targets ?? Enumerable.Empty<ITarget>();
    }

    public int sortingOrder { get; set; }

    public void Resolve()
    {
        ResolveEffect();
    }

    protected IEnumerator FadeInEffectIcon(CellContext cell, CellTask task)
    {
        cell.ActivateTask(task);
        yield return new UnityEngine.WaitForSeconds(UIProxy.TASK_ICON_FADE_TIME);
    }

    protected abstract void ResolveEffect();

    public virtual void RestoreEffect()
    {
    }

    public int CompareTo(IQueueLocker other)
    {
        // A lower sortingOrder sorts first, so 1 comes before 5.
        return sortingOrder.CompareTo(other.sortingOrder);
    }
}
