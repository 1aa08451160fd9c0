/*
 * Picks a decision by minimising discontent across goals. Adding a goal registers it along with
 * its related decisions and points each decision's Behavior back here. SelectDecision scores every
 * decision against every goal and returns the one with the lowest total.
 */
using System.Collections.Generic;
using System.Linq;

public abstract class Behavior
{
    protected readonly List<Goal> Goals = new List<Goal>();
    protected readonly List<Decision> Decisions = new List<Decision>();

    public void AddGoal(Goal goal)
    {
        // Goals are unique by Name; a duplicate is ignored along with its decisions.
        if (Goals.Any(x => x.Name == goal.Name))
        {
            return;
        }
        Goals.Add(goal);
        for (var i = 0; i < goal.RelatedDecisions.Count(); i++)
        {
            goal.RelatedDecisions[i].Behavior = this;
        }
        Decisions.AddRange(goal.RelatedDecisions);
    }
    public void RemoveGoal(Goal goal)
    {
        if (Goals.Any(x => x.Name == goal.Name))
        {
            Goals.Remove(goal);
            // Drops every registered decision that equals one of the goal's related decisions.
            Decisions.RemoveAll(x => goal.RelatedDecisions.Any(d=>d==x));
        }
    }

    /// <summary>
    /// Returns null when there are no decisions. Ties keep the earlier decision because the
    /// comparison is strict.
    /// </summary>
    public Decision SelectDecision()
    {
        Decision bestDecision = null;
        var minDiscontent = int.MaxValue;
        for (var i = 0; i < Decisions.Count; i++)
        {
            var discontent = CalculateDiscontent(Decisions[i]);
            if (discontent < minDiscontent)
            {
                minDiscontent = discontent;
                bestDecision = Decisions[i];
            }
        }
        return bestDecision;
    }

    private int CalculateDiscontent(Decision decision)
    {
        var discontent = 0;
        for (var i = 0; i < Goals.Count; i++)
        {
            // Importance 5 and an evaluation of 3 give a deviation of 2, which the goal turns into
            // discontent.
            var deviation = Goals[i].Importance - decision.Evaluate(Goals[i]);
            discontent += Goals[i].Discontent(deviation);
        }

        return discontent;
    }
}
