/*
 * State machine for a challenge against a SocietyBehavior opponent. Set InitialState and call
 * Initialize before any UpdateState. Each UpdateState either follows one triggered transition,
 * running exit, trigger and enter, or runs the current state's update. A property bag lets states
 * share values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Challenge
{
    public List<ChallengeState> States;
    public ChallengeState InitialState;
    /// <summary>
    /// Defaults to a no-op so Complete can invoke it without a null check.
    /// </summary>
    public System.Action OnCompleted = () => { };

    private readonly Hashtable _properties = new Hashtable();

    public Challenge(SocietyBehavior opponent, int duration = 0)
    {
        Duration = duration;
        Opponent = opponent;
    }

    public int Duration { get; private set; }
    public int Progress { get; private set; }
    public bool Completed { get; private set; }

    public ChallengeState CurrentState { get; private set; }
    public SocietyBehavior Opponent { get; private set; }

    public void Initialize()
    {
        // InitialState must be assigned first, or the OnEnter call fails.
        CurrentState = InitialState;
        CurrentState.OnEnter();
    }

    public void UpdateState()
    {
        System.Action action = () => { };
        // Transitions are tried in array order, and at most one fires per call.
        var trigger = CurrentState.Transitions.FirstOrDefault(x => x.IsTriggered());
        if (trigger != null)
        {
            var newState = trigger.TargetState;
            action += CurrentState.OnExit;
            action += trigger.OnTrigger;
            action += newState.OnEnter;
            // CurrentState changes before the combined action runs, so OnExit, OnTrigger and
            // OnEnter all see the new state as current.
            CurrentState = newState;
        }
        else
        {
            action += CurrentState.OnUpdate;
        }
        action();
    }

    public void Complete()
    {
        // The callback runs before Completed is set, so it still sees false.
        OnCompleted();
        Completed = true;

        Debug.LogError("Completed with progress: " + Progress);
    }

    /// <summary>
    /// The first value for an id wins; later adds with the same id are ignored.
    /// </summary>
    public void AddProperty(string id, object value)
    {
        if (!_properties.ContainsKey(id))
        {
            _properties.Add(id, value);
        }
    }

    /// <summary>
    /// A missing id yields null: a reference type gets null back, while the cast to a value type
    /// throws.
    /// </summary>
    public T GetProprty<T>(string id)
    {
        return (T)_properties[id];
    }
}
