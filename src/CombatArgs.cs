/*
 * Carries what a combat screen shows and allows: texts, picture ids, both army strengths, blocked
 * actions, features, actions and round time. CombatStoredData pairs such args with a society, a
 * cell, an attack reason and a completion callback.
 */
using System;

public class CombatArgs
{
    public string Title;
    public string Description;
    public string Result;

    public string FrescoId;
    public string SocietyFrescoId;
    public string PlayerFrescoId;
    public string ForegroundFrescoId;

    public float PlayerArmy;
    public string PlayerName;
    public string PlayerIconId;

    public float SocietyArmy;
    public string SocietyName;
    public string SocietyIconId;

    public bool BlockAllActions;
    public string BlockedReasonText;

    public bool AttackBlocked;
    public bool DefendBlocked;

    public bool PlayerAttacked;

    /// <summary>
    /// These start as empty arrays, so Length checks and loops over them work when nothing is set.
    /// </summary>
    public CombatFeature[] Features = new CombatFeature[0];
    public CombatAction[] Actions = new CombatAction[0];

    public bool StoreCombat = true;
    public float CombatRoundTime = 0.1f;
}

public class CombatStoredData
{
    public SocietyContext society;
    public CellContext cell;
    public CombatArgs args;
    public string attackReasonType;
    public Action<CombatResult> onCombatComplete;
}
