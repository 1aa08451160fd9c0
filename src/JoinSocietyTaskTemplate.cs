/*
 * Builds an endless, worker-required task that rolls each turn for a society to join the player,
 * with the chance rising after every roll. The two float properties read and write straight
 * through the _state object. GetState adds the ids to that object and returns it, so the running
 * totals and the saved state are the same data. The increment is fixed at construction as a tenth
 * of the starting join chance. Triggered abilities cancel the task when the relationship drops
 * below 100 or the society is already controlled, perform the roll, warn about negative luxury,
 * and clear the NotEnoughMinerals flag.
 */
using System;
using UnityEngine;

public class JoinSocietyTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_join_society_name";
    
    private SocietyContext _society;
    
    private CellContext _cell;
    
    private TaskTemplateSourceState _state;
    
    public JoinSocietyTaskTemplate(SocietyContext societyContext, CellContext cell)
    {
        _society = societyContext;
        _cell = cell;
        // _state must be created before the two property assignments below, because their setters
        // write into _state.Variables.
        _state = new TaskTemplateSourceState(this);
        _joinPossibilityIncrementTotal = 0f;
        // The increment is computed once here from the starting chance; later changes in
        // population or threat do not alter it.
        _joinPossibilityIncrement = JoinSocietyTaskTemplate.GetJoinPossibilityIncrement(_society, _cell);
    }
    
    private float _joinPossibilityIncrementTotal
    {
        get
        {
            return Convert.ToSingle(_state.Variables["_joinPossibilityIncrementTotal"]);
        }
        set
        {
            _state.Variables["_joinPossibilityIncrementTotal"] = value;
        }
    }
    
    private float _joinPossibilityIncrement
    {
        get
        {
            return Convert.ToSingle(_state.Variables["_joinPossibilityIncrement"]);
        }
        set
        {
            _state.Variables["_joinPossibilityIncrement"] = value;
        }
    }
    
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(JoinSocietyTaskTemplate.TaskName).DynamicText((CellTaskContext ctx, CellContext cell) => {
            return LocalizationManager.Get("ability_join_society_active_name", new object[]
                {
                    _society.GetCultName(true, CultNameContext.Map), 
                    JoinSocietyTaskTemplate.GetJoinPossibility(_society, cell) + _joinPossibilityIncrementTotal, 
                    JoinSocietyTaskTemplate.GetExtraEffect() + JoinSocietyTaskTemplate.GetJoinCostText(_society, cell), 
                    _joinPossibilityIncrement.ToString("0.#")
                });
        }).WithParameters(delegate(TaskParameters p)
        {
            p.Endless = true;
            p.TaskEffect = true;
            p.CancelableWhenEmpty = true;
            p.TaskBackgroundId = "work_gold";
            p.TaskIconId = "icon_regalia";
            p.WorkerAnimationId = "work_man_negotiation";
        }).AssignRule(delegate(TaskAssignRule.Parameters p)
        {
            p.WorkerRequired = true;
        }).ModifySocietyPopulation(1f, false).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            // The task is cancelled with a notification naming the cult once the relationship
            // falls below 100, or once the society is already controlled.
            p.Condition = ((CellContext ctx) => _society.PlayerRelationship().Level < 100f || 
                _society.ControlType == SocietyControlType.Controlled);
            p.Effect = new Effect.Create(() => new RemoveTaskEffect(
                "task_join_society_name", 
                null, 
                true, 
                LocalizationManager.Get("ability_join_society_cancelled_notification", 
                new object[] { _society.GetCultName(true, CultNameContext.Map) }),
                _society.CultIconId, 
                "menu_gray", 
                true));
            p.AddTimingRule(new DefaultExpiredOnSourceChanged());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            p.Name = "Try join society";
            p.Condition = ((CellContext cell) => {
                CellTaskContext cellTaskContext = cell.FindTask(JoinSocietyTaskTemplate.TaskName);
                if (cellTaskContext == null || cellTaskContext.Task.NotEnoughMinerals)
                {
                    return false;
                }
                
                // Unity's integer Random.Range excludes the upper bound, so the roll is 0 to 99. A
                // total chance of 15 succeeds on rolls 0 to 14, a 15% chance.
                bool flag = JoinSocietyTaskTemplate.GetJoinPossibility(_society, cell) + _joinPossibilityIncrementTotal > 
                    UnityEngine.Random.Range(0, 100);
                // The increment is added after every roll, success or not. Evaluating this
                // condition therefore changes saved state, and the next turn uses the larger
                // total.
                _joinPossibilityIncrementTotal += _joinPossibilityIncrement;
                return flag;
            });
            // The join uses the cell stored in this source rather than the cell being evaluated,
            // and it also sets assimilation through ChangeAssimilationAmount with 100.
            p.Effect = new Effect.Create(() => new CompoundEffect(new Effect[]
                {
                    new JoinSocietyEffect(_society, _cell), 
                    new ChangeAssimilationAmount(() => 100, false)
                }));
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            p.Condition = ((CellContext cell) => {
                CellTaskContext cellTaskContext = cell.FindTask(JoinSocietyTaskTemplate.TaskName);
                return cellTaskContext != null && !GameContext.Current.Events["LackOfLuxury"].IsRun && 
                    GameContext.Current.ResourcesContext["luxury"].Count + GameContext.Current.ResourcesContext["luxury"].Production < 0f;
            });
            p.Effect = new Effect.Create(() => new SendNotificationEffect(LocalizationManager.Get("lack_of_luxury_title", new object[0]), "icon_luxury", "menu_red"));
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            // This condition always returns false; it exists only to reset NotEnoughMinerals each
            // turn as a side effect.
            p.Condition = ((CellContext cell) => {
                CellTaskContext cellTaskContext = cell.FindTask(JoinSocietyTaskTemplate.TaskName);
                if (cellTaskContext != null)
                {
                    cellTaskContext.Task.NotEnoughMinerals = false;
                }
                return false;
            });
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        });
    }
    
    public static string GetExtraEffect()
    {
        string localizedValue = string.Empty;
        GameEvent gameEvent = GameContext.Current.Events["QuestAssimilation"];
        if (gameEvent.IsRun)
        {
            // The bonus text shows 100, the same amount the join effect passes to
            // ChangeAssimilationAmount.
            localizedValue = LocalizationManager.Get("quest_assimilation_subjugation_bonus", new object[] { 100 });
        }
        return localizedValue;
    }
    
    public static string GetJoinCostText(SocietyContext societyContext, CellContext cell)
    {
        return Global.GetExpensesPerTurnString(JoinSocietyTaskTemplate.GetLuxuryCost(societyContext, cell), "luxury");
    }
    
    /// <summary>
    /// This cost is half the relation task's: population times 0.2 on the city map, or 4 plus the
    /// threat level elsewhere, with a minimum of 0.8.
    /// </summary>
    public static float GetLuxuryCost(SocietyContext society, CellContext cell)
    {
        float raw = 0f;
        if (society.IsOnCityMap)
        {
            raw = society.Population * 0.2f;
        }
        else
        {
            raw = (float)(4 + cell.ThreatLevel);
        }
        
        return Mathf.Max(0.8f, raw);
    }
    
    public static float GetJoinPossibilityIncrement(SocietyContext society, CellContext cell)
    {
        return JoinSocietyTaskTemplate.GetJoinPossibility(society, cell) * 0.1f;
    }
    
    public static float GetJoinPossibility(SocietyContext society, CellContext cell)
    {
        // The multiplier is 1 for a society outside the enemy union, 0.5 for a union member, and
        // 0.25 for the union leader. The leader is looked up only when EnemyUnion is set.
        float multipler = (!society.EnemyUnion) ? 1f : 
            ((!(society.SocietyId == SocietyController.Instance.GetEnemyUnionLeader().SocietyId)) ? 0.5f : 0.25f);
        
        if (society.IsOnCityMap)
        {
            // On the city map the chance grows with the ratio of player population to society
            // population and is capped at 20. For example, multiplier 1, player population 50 and
            // society population 100 give 10.
            return Mathf.Min(20f * multipler * (float)GameContext.Current.Population / society.Population, 
                20f);
        }
        // Off the city map there is no lower bound. Threat 5 for the leader gives 15 * 0.25 =
        // 3.75, and threat above 20 gives a negative chance that can never beat a roll.
        return (20f - cell.ThreatLevel) * multipler;
    }
    
    public override TaskTemplateSourceState GetState()
    {
        // The ids are written into the live _state, so the returned object also carries both float
        // variables.
        _state.Variables["_societyId"] = _society.SocietyId;
        _state.Variables["_cellId"] = _cell.ID;
        return _state;
    }
    
    public override void SetState(TaskTemplateSourceState state)
    {
        _society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
        _cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
        // A fresh _state is created first so the property setters that follow write into this
        // source's own state, not into the object passed in.
        _state = new TaskTemplateSourceState(this);
        _joinPossibilityIncrementTotal = Convert.ToSingle(state.Variables["_joinPossibilityIncrementTotal"]);
        _joinPossibilityIncrement = Convert.ToSingle(state.Variables["_joinPossibilityIncrement"]);
    }
}
