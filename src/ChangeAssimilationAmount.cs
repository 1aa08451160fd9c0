/*
 * Adds an amount to the AssimilatedAmount value of the quest assimilation event, optionally
 * multiplied by the source cell's worker count, then refreshes that event.
 */
using System;

public class ChangeAssimilationAmount : Effect
{
    private Func<int> _amount;
    private bool _multiplyWorkers;
    public ChangeAssimilationAmount(Func<int> amount, bool multiplyWorkers = false)
    {
        _amount = amount ?? (() => 0);
        _multiplyWorkers = multiplyWorkers;
    }

    protected override void ResolveEffect()
    {
        var questEvent = GameContext.Current.Events["QuestAssimilation"];
        var assimilatedAmount = questEvent.Get<int>("AssimilatedAmount");
        var workersMultiplier = _multiplyWorkers ? Source.Cell.WorkersCount : 1;

        // E.g. a stored 10 with amount 3 and 4 workers gives 22; without multiplyWorkers it gives
        // 13.
        var newAmount = assimilatedAmount + _amount() * workersMultiplier;

        questEvent.Set(
            "AssimilatedAmount",
            newAmount);

        questEvent.Update();
    }
}
