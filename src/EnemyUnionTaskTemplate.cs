/*
 * Defines an endless task that needs no worker and whose text names the enemy union leader's cult
 * and the union's total army. The cost of breaking the union is read once at construction from
 * BreakEnemyUnionTaskTemplate, shown in the activated ability's text, and saved and restored
 * through GetState and SetState. A triggered ability removes the task once the cell has no
 * society. The activated ability, on resolve, creates a BreakEnemyUnionTaskTemplate task on the
 * same cell.
 */
using System;
using UnityEngine;

public class EnemyUnionTaskTemplate : TaskTemplateSource
{
    public const string TaskName = "task_enemy_union_name";
    
    private float _breakUnionCost;
    
    public EnemyUnionTaskTemplate()
    {
        // The cost is captured here and not re-read, so this instance keeps showing the value from
        // construction, or the one restored by SetState.
        _breakUnionCost = BreakEnemyUnionTaskTemplate.GetBreakUnionCost();
    }
    
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_enemy_union_name").DynamicText((CellTaskContext ctx, CellContext cell) => {
            SocietyContext enemyUnionLeader = SocietyController.Instance.GetEnemyUnionLeader();
            // When there is no union leader, the cult-name slot gets an empty string instead of
            // failing on the null leader.
            string localizedValue = (!(enemyUnionLeader != null)) ? string.Empty : 
                enemyUnionLeader.GetCultName(false, CultNameContext.Map);
            return LocalizationManager.Get("task_enemy_union_text", new object[]
                {
                    localizedValue, 
                    SocietyController.Instance.GetTotalEnemyUnionArmyLocalizedString()
                });
        }).WithParameters(delegate(TaskParameters p)
        {
            p.Endless = true;
            p.TaskEffect = false;
            p.CancelableWhenEmpty = false;
            p.TaskBackgroundId = "work_red";
            p.TaskIconId = "icon_weapons";
        }).AssignRule(delegate(TaskAssignRule.Parameters p)
        {
            p.WorkerRequired = false;
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            // Re-checked on the DefaultExpiredOnSourceChanged timing added below; once the cell
            // loses its society, the task is removed.
            p.Condition = ((CellContext ctx) => !ctx.HasSociety);
            p.Effect = new Effect.Create(() => new RemoveTaskEffect("task_enemy_union_name", null, true, string.Empty, string.Empty, "menu_gray", false));
            p.AddTimingRule(new DefaultExpiredOnSourceChanged());
        }).ActivatedAbility(delegate(ActivatedAbilityParameters p)
        {
            p.Name = "ability_break_enemy_union_name";
            p.DynamicText = ((IEffectSource source) => {
                return LocalizationManager.Get("task_break_enemy_union_text", new object[]
                {
                    LocalizationManager.Get("task_break_enemy_union_description", new object[]
                    {
                        5f.ToString("0.#"), 
                        _breakUnionCost
                    })
                });
            });
            // The effect only spawns the follow-up task through AddBreakUnionTask; the cost shown
            // in the text is not charged here.
            p.Effect = new Effect.Create(() => new ActionOnResolveEffect(AddBreakUnionTask));
        });
    }
    
    private void AddBreakUnionTask(CellContext ctx)
    {
        TaskTemplate.CreateTaskFrom<BreakEnemyUnionTaskTemplate>(ctx, null, false);
    }
    
    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables = { 
                { "_breakUnionCost", _breakUnionCost }
            }
        };
    }
    
    public override void SetState(TaskTemplateSourceState state)
    {
        // Convert.ToSingle accepts any numeric type the stored object holds, not only a boxed
        // float.
        _breakUnionCost = Convert.ToSingle(state.Variables["_breakUnionCost"]);
    }
}
