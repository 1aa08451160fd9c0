/*
 * Pursues one goal while this state is active: it adds the goal on enter and removes it on exit.
 * Each update executes selected decisions until none or a repeat is chosen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeclareAttackers : ChallengeState
{
    public bool IsUpdated { get; private set; }

    public DeclareAttackers(Behavior behavior, Goal goal)
    {
        OnEnter = () =>
        {
            behavior.AddGoal(goal);
            Debug.LogError("Goal added");
        };
        OnExit = () =>
        {
            behavior.RemoveGoal(goal);
            Debug.LogError("Goal removed");
        };

        OnUpdate = () =>
        {
            var executed = new List<Decision>();
            while (true)
            {
                var decision = behavior.SelectDecision();
                // Stops when selection returns an already executed decision, so a decision whose
                // Execute changes nothing cannot loop forever.
                if (decision == null || executed.Any(x => x == decision))
                {
                    break;
                }

                decision.Execute();
                executed.Add(decision);
            }

            // Set after the first update and never reset. ComputerAttacksPlayer's skip transition
            // reads it.
            IsUpdated = true;
        };
    }
}
