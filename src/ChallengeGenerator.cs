/*
 * Builds the two combat challenges as small state machines of ChallengeState objects joined by
 * ChallengeTransition predicates. In ComputerAttacksPlayer, an AI society runs its attack
 * decisions against a goal and then either shows the combat dialogue or completes quietly. In
 * PlayerAttacksComputer, the defending society evaluates the targeted cell and its army, and
 * challenge properties record whether the defender kept the cell. Both log and return null when
 * the society's Behavior is not a SocietyBehavior, and both end by calling Complete on the
 * challenge.
 */
using UnityEngine;

public class ChallengeGenerator
{
    public static Challenge ComputerAttacksPlayer(SocietyContext attacker)
    {   
        SocietyBehavior behavior = attacker.Behavior as SocietyBehavior;
        if (behavior == null)
        {
            Debug.LogError("Society has no valid behavior. " + attacker.SocietyId);
            return null;
        }

        Challenge challenge = new Challenge(behavior);

        // The goal name equals Decision.FIND_CELL_FOR_ATTACK_PLAYER, which is the string the
        // decisions' Evaluate checks compare against. The importance of 100 becomes
        // DeclareAttackOnCell's score.
        Goal goal = new Goal(Goal.FIND_CELL_FOR_ATTACK, 100, Decision.CreateDecision(Decision.FIND_CELL_FOR_ATTACK_PLAYER),
            Decision.CreateDecision(Decision.PREPARE_ARMY_FOR_ATTACK), Decision.CreateDecision(Decision.DECLARE_ATTACK_ON_CELL));

        DeclareAttackers preparingState = new DeclareAttackers(attacker.Behavior, goal); 

        ChallengeState dialogueShowState = new ChallengeState
        {
            OnEnter = () => { Debug.LogError("Prepare combat dialogue"); },
            OnUpdate = () =>
            {
                Debug.LogError("Show combat dialogue");
                challenge.Complete();
            }
        };

        ChallengeState dialogueSkipState = new ChallengeState {OnEnter = () => { Debug.LogError("Enter complete state"); challenge.Complete(); }};

        // Fires once the decision loop has run and the goal is still unfulfilled. attackTransition
        // requires the goal to be fulfilled, so the two never fire together.
        ChallengeTransition nextAttackTransition = new ChallengeTransition
        { TargetState = dialogueSkipState,
            IsTriggered = () => preparingState.IsUpdated && !goal.Fulfilled
        };

        ChallengeTransition attackTransition = new ChallengeTransition
        {
            TargetState = dialogueShowState,
            IsTriggered = () => goal.Fulfilled && behavior.CellForAttack != null
        };

        preparingState.Transitions = new[] {nextAttackTransition, attackTransition};
        challenge.InitialState = preparingState;
        
		return challenge;
	}

	public static Challenge PlayerAttacksComputer(CellContext target, string attackReasonType)
    {
        // Uses the target's SocietyId directly as the key, so the target must belong to a society.
        SocietyContext societyContext = GameContext.Current.Societies[target.SocietyId];

        SocietyBehavior behavior = societyContext.Behavior as SocietyBehavior;
        if (behavior == null)
        {
            Debug.LogError("Society has no valid behavior. " + societyContext.SocietyId);
            return null;
        }

        Challenge challenge = new Challenge(behavior);

        ChallengeState initialState = new ChallengeState { OnEnter = () => behavior.EvaluateCell(target) };

        ChallengeState dialogueShowState = new ChallengeState
        {
            OnEnter = () => { Debug.LogError("Prepare combat dialogue"); },
            OnUpdate = () => {
                Debug.LogError("Show combat dialogue");
                // A defend cell other than the target means the defender gave the cell up.
                // Ownership is then cleared and the attack task is cancelled with false. Otherwise
                // the task is cancelled with true and the attack reason is stored for the
                // dialogue.
                if (behavior.CellForDefend != target)
                {
                    Debug.LogError("Computer loses cell: " + target.ID);
                    target.SocietyId = null;
                    target.CancelTask(target.FindTask("task_cell_under_society_attack_name"), false);
                    challenge.AddProperty("ShowDialogue", false);
                }
                else
                {
                    Debug.LogError("Computer win cell: " + target.ID);
                    target.CancelTask(target.FindTask("task_cell_under_society_attack_name"), true);
                    challenge.AddProperty("ShowDialogue", true);
                    challenge.AddProperty("AttackReasonType", attackReasonType);                    
                }
                challenge.Complete();
            }
        };

        ChallengeState combatState = new ChallengeState
        {
            OnEnter = () => 
            {
                Debug.LogError("Enter combat state");
                behavior.EvaluateEnemyArmy();
            },
            OnUpdate = () => 
            {
                Debug.LogError("Update combat state");
                behavior.EvaluateEnemyArmy();
            }
        };

        // When the defender no longer holds this cell, the target's NPC count is zeroed on the way
        // to the dialogue.
        ChallengeTransition cellLost = new ChallengeTransition
        {
            IsTriggered = () => behavior.CellForDefend == null || behavior.CellForDefend != target,
            OnTrigger = () => target.NpcAmount = 0,
            TargetState = dialogueShowState
        };

        ChallengeTransition findBlockers = new ChallengeTransition
        {
            IsTriggered = () => behavior.MyArmyForDefend > 0,
            TargetState = dialogueShowState
        };

        // Cannot fire together with cellLost, since it needs the target as defend cell with no
        // defending army yet. It leads into combatState, which re-evaluates the enemy army on
        // enter and on each update until findBlockers sees an army above zero.
        ChallengeTransition cheatingTransition = new ChallengeTransition
        {
            IsTriggered = () => behavior.CellForDefend != null && behavior.CellForDefend == target && behavior.MyArmyForDefend == 0,
            TargetState = combatState
        };

        initialState.Transitions = new[] {cellLost, cheatingTransition };
        combatState.Transitions = new[] {cellLost, findBlockers};
        dialogueShowState.Transitions = new [] { cheatingTransition};
        
        challenge.InitialState = initialState;
		return challenge;
	}
}
