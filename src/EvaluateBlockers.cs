/*
 * On entering and on every update, re-prepares the society's attack army. If the army shrank, it
 * cancels the attack and completes the challenge.
 */
using UnityEngine;

public class EvaluateBlockers : ChallengeState
{
    public EvaluateBlockers(Behavior behavior, Challenge challenge)
    {
        OnEnter = () => 
        {
            Debug.LogError("Evaluate blockers enter");
            EvaluateArmy(behavior as SocietyBehavior, challenge);
        };
        OnUpdate = () => 
        {
            Debug.LogError("Evaluate blockers update");
            EvaluateArmy(behavior as SocietyBehavior, challenge);
		};

    }

	private void EvaluateArmy(SocietyBehavior behavior, Challenge challenge)
	{
		if (behavior != null)
		{
			int defendersBeforeAttack = behavior.ArmyForAttack;
			behavior.PrepareArmyForAttack();
			int defendersAfterAttack = behavior.ArmyForAttack;
			// Only a decrease counts. For example, 10 before and 7 after cancels, while 10 then
			// 10, or 10 then 12, keeps the challenge running.
			if (defendersAfterAttack < defendersBeforeAttack)
			{
				behavior.CancelAttack();
				challenge.Complete();
			}
		}
	}
}
