/*
 * Defines the decisions an AI behavior can pick while pursuing a goal, created by name from a
 * factory table. Each decision scores itself against a goal in Evaluate and acts on a
 * SocietyBehavior in Execute. The scores rise as an attack progresses: 20 to find a cell, 50 to
 * prepare an army, then the goal's importance to declare the attack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Decision
{
    /// <summary>
    /// CreateDecision does not set this. If it is null or not a SocietyBehavior, every Execute
    /// shown does nothing, and the Evaluate of PrepareArmyForAttack and DeclareAttackOnCell returns
    /// 0.
    /// </summary>
    public Behavior Behavior;
    public const string FIND_CELL_FOR_ATTACK_PLAYER = "FindCellForAttack";
    public const string FIND_CELL_FOR_ATTACK_SOCIETY = "FindCellForAttackSociety";
    public const string PREPARE_ARMY_FOR_ATTACK = "PrepareArmyForAttack";
    public const string DECLARE_ATTACK_ON_CELL = "DeclareAttackOnCell";
    
    private static readonly Dictionary<string, Func<Decision>> Dicisions = new Dictionary<string, Func<Decision>>
    {
        {FIND_CELL_FOR_ATTACK_PLAYER, () => new FindCellForAttack("player")},
        {FIND_CELL_FOR_ATTACK_SOCIETY, () => new FindCellForAttack("player")},
        {PREPARE_ARMY_FOR_ATTACK, () => new PrepareArmyForAttack()},
        {DECLARE_ATTACK_ON_CELL, () => new DeclareAttackOnCell()}
    };

    /// <summary>
    /// Runs the factory on each call, so every caller gets a fresh decision. A name missing from
    /// the table makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public static Decision CreateDecision(string name)
    {
        var decision = Dicisions[name]();
        return decision;
    }

    public abstract void Execute();
    
    public virtual int Evaluate(Goal goal)
    {
        return 0;
    }
}

public class FindCellForAttack : Decision
{
    private readonly string _targetSocietyId;

    public FindCellForAttack(string targetSocietyId)
    {
        _targetSocietyId = targetSocietyId;
    }

    /// <summary>
    /// Scores 20 for the find-cell goal whether or not a cell is already chosen.
    /// </summary>
    public override int Evaluate(Goal goal)
    {
        if (goal.Name == FIND_CELL_FOR_ATTACK_PLAYER)
        {
            return 20;
        }
        
        return 0;
    }

    public override void Execute()
    {
        SocietyBehavior behavior = Behavior as SocietyBehavior;
        if (behavior != null)
        {
            CellContext cellForAttack = behavior.FindCellForAttack(_targetSocietyId == "player");
            if (cellForAttack != null)
            {
                Debug.LogError("Attack on " + cellForAttack.ID);
                behavior.CellForAttack = cellForAttack;
                // Takes a snapshot of the game's current army when a target is found. If no cell
                // is found, the previous target and snapshot remain.
                behavior.DefendersBeforeAttack = GameContext.Current.Army;
            }

            Debug.LogError("Decision executed: FindCellForAttack");
        }
    }
}


public class PrepareArmyForAttack : Decision
{
    public override int Evaluate(Goal goal)
    {
        var sociyBehavior = Behavior as SocietyBehavior;
        if (goal.Name == FIND_CELL_FOR_ATTACK_PLAYER && sociyBehavior != null && sociyBehavior.CellForAttack != null)
        {
            return 50;
        }
        
        return 0;
    }

    public override void Execute()
    {
        SocietyBehavior behavior = Behavior as SocietyBehavior;
        if (behavior != null)
        {
            behavior.PrepareArmyForAttack();
            Debug.LogError("Decision executed: PrepareArmyForAttack");
        }
    }
}

public class DeclareAttackOnCell : Decision
{
    public override int Evaluate(Goal goal)
    {
        var sociyBehavior = Behavior as SocietyBehavior;
        // Scores the goal's own importance, which is 100 for the goal built in ChallengeGenerator.
        // That outranks PrepareArmyForAttack's 50 once a cell and a positive attack army both
        // exist.
        if (goal.Name == FIND_CELL_FOR_ATTACK_PLAYER && sociyBehavior != null && sociyBehavior.CellForAttack != null && sociyBehavior.ArmyForAttack > 0)
        {
            return goal.Importance;
        }
        
        return 0;
    }

    public override void Execute()
    {
        SocietyBehavior behavior = Behavior as SocietyBehavior;
        if (behavior != null)
        {
            behavior.AttackCell();
            Debug.LogError("Decision executed: DeclareAttackOnCell");
        }
    }
}
