/*
 * Builds an endless, worker-required negotiation task that raises the player's relationship with
 * one society each turn and is priced in luxury per turn. Its text shows the cult name, the
 * relation gain, an assimilation-quest bonus when one applies, and the luxury cost. Triggered
 * abilities handle several jobs: they remove the task when the cell has no society or the
 * relationship reaches 100, add relationship each turn, and grant assimilation while the
 * QuestAssimilation event runs. Others warn when luxury would go negative and clear the task's
 * NotEnoughMinerals flag. Only the society id is saved.
 */
using System.Linq;
using UnityEngine;

public class ImproveRelationWithSocietyTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_improve_society_relation_name";
    
    public const float RelationPerTurnBonus = 3f;
    
    public const int RelationPerWorkerAmount = 1;
    
    private SocietyContext _society;
    
    public ImproveRelationWithSocietyTaskTemplate(SocietyContext society, CellContext cell)
    {
        _society = society;
    }
    
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(ImproveRelationWithSocietyTaskTemplate.TaskName).DynamicText((CellTaskContext ctx, CellContext cell) => {
            string localizedValue = string.Empty;
            Events.QuestAssimilation questAssimilation = GameContext.Current.Events["QuestAssimilation"] as Events.QuestAssimilation;
            
            // The bonus line appears only while the quest runs and the bonus times the cell's
            // worker count is positive. For example, a bonus of 2 with 3 workers shows 6.
            if (questAssimilation.IsRun && questAssimilation.FromRelationImprovementBonus * cell.WorkersCount > 0)
            {
                localizedValue = LocalizationManager.Get("quest_assimilation_relation_improvement_bonus", new object[]
                    {
                        questAssimilation.FromRelationImprovementBonus * cell.WorkersCount
                    });
            }
            
            return LocalizationManager.Get("task_improve_society_relation_name", new object[]
                {
                    _society.GetCultName(false, CultNameContext.Map), 
                    CreateSocietyTaskTemplate.GetRelationGrowString(ImproveRelationWithSocietyTaskTemplate.GetRelationImprovementValue(cell, _society)), 
                    localizedValue, 
                    ImproveRelationWithSocietyTaskTemplate.GetImprovementCostText(_society, cell)
                });
        }).WithParameters(delegate(TaskParameters p)
        {
            p.Endless = true;
            p.CancelableWhenEmpty = true;
            p.TaskEffect = true;
            p.TaskBackgroundId = "work_blue";
            p.TaskIconId = "icon_offering";
            p.WorkerAnimationId = "work_man_negotiation";
        }).AssignRule(delegate(TaskAssignRule.Parameters p)
        {
            p.WorkerRequired = true;
        }).ModifySocietyPopulation(2f, false).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            p.Condition = ((CellContext cell) => !cell.HasSociety);
            p.Effect = new Effect.Create(() => new RemoveTaskEffect("task_improve_society_relation_name", null, true, string.Empty, string.Empty, "menu_gray", false));
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            // This check tests the raw level with Approximately, so it fires only when the level
            // is essentially exactly 100, and only while the quest runs.
            p.Condition = ((CellContext cell) => UnityEngine.Mathf.Approximately(_society.PlayerRelationship().Level, 100f) && GameContext.Current.Events["QuestAssimilation"].IsRun);
            p.Effect = new Effect.Create(() => new ChangeAssimilationAmount(() => 
                   GameContext.Current.GetEvent<Events.QuestAssimilation>().FromRelationImprovementBonus, true));
            p.AddTimingRule(new DefaultExpiredOnSourceChanged());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            // Here the level is floored before the comparison, so 100.0 removes the task while
            // 99.6 floors to 99 and leaves it running.
            p.Condition = ((CellContext cell) => UnityEngine.Mathf.Approximately((float)UnityEngine.Mathf.FloorToInt(_society.PlayerRelationship().Level), 100f));
            p.Effect = new Effect.Create(() => new RemoveTaskEffect("task_improve_society_relation_name", null, true, string.Empty, string.Empty, "menu_gray", true));
            p.AddTimingRule(new DefaultExpiredOnSourceChanged());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            p.Condition = ((CellContext cell) => {
                CellTaskContext cellTaskContext = cell.FindTask(ImproveRelationWithSocietyTaskTemplate.TaskName);
                // The relationship is not raised while the task is flagged NotEnoughMinerals, or
                // once the level has reached 100.
                return !(cellTaskContext == null || cellTaskContext.Task.NotEnoughMinerals) && 
                       _society.PlayerRelationship().Level < 100f;
            });
            p.Effect = new Effect.Create(() => new AddRelationshipEffect((CellContext cell) => 
                ImproveRelationWithSocietyTaskTemplate.GetRelationImprovementValue(cell, _society)));
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            p.Condition = ((CellContext cell) => {
                CellTaskContext cellTaskContext = cell.FindTask(ImproveRelationWithSocietyTaskTemplate.TaskName);
                // The warning is sent only if the LackOfLuxury event is not already running and
                // stock plus production is negative. For example, a count of 3 with a production
                // of -5 gives -2 and triggers it.
                return cellTaskContext != null && !GameContext.Current.Events["LackOfLuxury"].IsRun && 
                    GameContext.Current.ResourcesContext["luxury"].Count + GameContext.Current.ResourcesContext["luxury"].Production < 0f;
            });
            p.Effect = new Effect.Create(() => new SendNotificationEffect(LocalizationManager.Get("lack_of_luxury_title", new object[0]), "icon_luxury", "menu_red"));
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            p.Condition = ((CellContext cell) => {
                CellTaskContext cellTaskContext = cell.FindTask(ImproveRelationWithSocietyTaskTemplate.TaskName);
                return !(cellTaskContext == null || cellTaskContext.Task.NotEnoughMinerals) && 
                       GameContext.Current.Events["QuestAssimilation"].IsRun;
            });
            p.Effect = new Effect.Create(() => new ChangeAssimilationAmount(() => 
                    GameContext.Current.GetEvent<Events.QuestAssimilation>().FromRelationImprovementBonus, true));
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            // This condition always returns false and sets no Effect. Its only purpose is to clear
            // NotEnoughMinerals as a side effect each time it is checked every turn.
            p.Condition = ((CellContext cell) => {
                CellTaskContext cellTaskContext = cell.FindTask(ImproveRelationWithSocietyTaskTemplate.TaskName);
                if (cellTaskContext != null)
                {
                    cellTaskContext.Task.NotEnoughMinerals = false;
                }
                return false;
            });
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        });
    }
    
    /// <summary>
    /// On the city map the cost scales with population at 0.4 per unit; elsewhere it is 4 plus
    /// twice the threat level. Either result is raised to at least 0.8. For example, population 1
    /// gives 0.4, which becomes 0.8, and threat 3 gives 10.
    /// </summary>
    public static float GetLuxuryCost(SocietyContext society, CellContext cell)
    {
        float raw = 0f;
        if (society.IsOnCityMap)
        {
            raw = society.Population * 0.4f;
        }
        else
        {
            raw = (float)(4 + cell.ThreatLevel * 2);
        }
        
        return Mathf.Max(0.8f, raw);
    }
    
    public static string GetImprovementCostText(SocietyContext society, CellContext cell)
    {
        return Global.GetExpensesPerTurnString(ImproveRelationWithSocietyTaskTemplate.GetLuxuryCost(society, cell), "luxury");
    }
    
    public static float GetRelationImprovementValue(CellContext cell, SocietyContext society)
    {
        // The base gain of 3 goes through CreateSocietyTaskTemplate's modifier for this society.
        float modifiedRelationImprovement = CreateSocietyTaskTemplate.GetModifiedRelationImprovement(3f, society);
        
        if (cell.HasTask("task_rule_wander_name"))
        {
            // A wander task on the same cell cuts the gain to about a quarter, so a modified gain
            // of 4 becomes roughly 1.
            modifiedRelationImprovement *= 0.25000003f;
        }
        
        return modifiedRelationImprovement;
    }
    
    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables = { 
                { "_societyId", _society.SocietyId }
            }
        };
    }
    
    public override void SetState(TaskTemplateSourceState state)
    {
        // The society is looked up again by the saved id; it must exist in
        // GameContext.Current.Societies.
        _society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
    }
}
