/*
 * Builds an endless, worker-required task whose text lists per-resource bonuses taken from the
 * cell's strategic improvement upgrades and from its explored strategic-resource tasks.
 * GetDescription sums each resource's amounts from both sources and scales the total by
 * BonusIncrement. One triggered ability removes the task when the cell loses its society, has no
 * workers, or its society is independent. Another calls UpdateStrategicImprovements on the cell
 * every turn. CanAssign decides whether the task may be placed, and GetState and SetState persist
 * only the cell id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ImproveRegionPopulation : TaskTemplateSource
{
    public static readonly string TaskName = "task_improve_region_population_name";
    
    public static readonly float MaxImprovementAmount = 30f;
    
    public static readonly float BonusIncrement = 0.05f;
    
    private CellContext _cell;
    
    private string _workerAnimation;
    
    public ImproveRegionPopulation(CellContext cell)
    {
        _cell = cell;
        // The animation is picked from the cell once, at construction.
        _workerAnimation = Global.GetWorkerAnimationAtEgyptMap(_cell);
    }
    
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(ImproveRegionPopulation.TaskName).DynamicText((CellTaskContext ctx, CellContext cell) => {
            return ImproveRegionPopulation.GetDescription(cell);
        }).WithParameters(delegate(TaskParameters p)
        {
            p.Endless = true;
            p.TaskEffect = true;
            p.PassiveEffect = false;
            p.CancelableWhenEmpty = true;
            p.TaskBackgroundId = "work_gold";
            p.TaskIconId = "icon_noble";
            p.WorkerAnimationId = _workerAnimation;
        }).AssignRule(delegate(TaskAssignRule.Parameters p)
        {
            p.WorkerRequired = true;
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            // Any of the three cases removes the task: no society, zero workers, or an independent
            // society.
            p.Condition = ((CellContext ctx) => !ctx.HasSociety || ctx.WorkersCount == 0 || ctx.SocietyContext.ControlType == SocietyControlType.Independent);
            p.Effect = new Effect.Create(() => new RemoveTaskEffect("task_improve_region_population_name", null, true, string.Empty, string.Empty, "menu_gray", true));
            p.AddTimingRule(new DefaultExpiredOnSourceChanged());
        }).TriggeredAbility(delegate(TriggeredAbilityParameters p)
        {
            p.Effect = new Effect.Create(() => new ActionOnResolveEffect(delegate(CellContext context)
            {
                // Runs every turn, so the cell's improvements are recomputed while the task stays
                // assigned.
                context.UpdateStrategicImprovements();
            }));
            p.AddTimingRule(new DefaultExpiredEveryTurn());
        });
    }
    
    public static bool CanAssign(CellContext target)
    {
        // A cell with nothing to improve cannot take the task: its only upgrades are "capital" (or
        // it has none) and it has no explored strategic resource.
        if (target.StrategicImprovementUpgrades.Count((StrategicImprovementUpgradeContext x) => x.Id != "capital") == 0 && 
            target.AssignedTasks.Count((CellTaskContext x) => x.IsStrategicResource && x.StrategicResourceExplored) == 0)
        {
            return false;
        }
        
        // A society and at least one worker are also needed. Every assigned task must be one that
        // does not block: any task named "UpgradeStrategicImprovement" or the relation task
        // blocks, as does any task with TaskEffect. Among the rest, a task blocks unless it is
        // passive, or it is not cancelable when empty and has activated abilities or is endless.
        return !(!target.HasSociety || target.WorkersCount == 0 || 
            (target.WorkersCount > 0 && target.AssignedTasks.Any((CellTaskContext x) => 
            x.Name == "UpgradeStrategicImprovement" || 
            x.TaskEffect || 
            x.Name == "task_improve_society_relation_name" || 
            !(x.PassiveEffect || 
            !x.CancelableWhenEmpty && (x.ActivatedAbilities.Count > 0 || x.Endless)))));
    }
    
    public static string GetDescription(CellContext cell)
    {
        // Bonuses from explored resources and from upgrades are merged and summed per ResourceId.
        // For example, a resource giving food 10 plus an upgrade giving food 20 yields food 30.
        Dictionary<string, float> bonuses = (from x in cell.AssignedTasks
            where x.IsStrategicResource && x.StrategicResourceExplored
            select x).SelectMany((CellTaskContext x) => 
            GameContext.Current.StrategicResources[x.StrategicResourceId].Bonus)
            .Union(from upgrade in cell.StrategicImprovementUpgrades 
            from x in upgrade.Bonuses 
            select new ResourceAmount
        {
            ResourceId = x.Key, 
            Amount = x.Value
        }).GroupBy(x => x.ResourceId, (key, value) => 
            new {
                Key = key, 
                Value = value.Sum(x => x.Amount)
            }).ToDictionary(x => x.Key, value => value.Value);
        
        // Each total is scaled by BonusIncrement and printed with up to two decimals: food 30
        // becomes "+1.5" followed by the food icon tag. The entries are joined with spaces.
        string localizedValue = string.Join(" ", bonuses.Select((KeyValuePair<string, float> x) => 
            string.Format("+{0} <icon={1}/>", (x.Value * ImproveRegionPopulation.BonusIncrement).ToString("0.##"), 
            Consts.Resource.ResourceToIcon[x.Key])).ToArray<string>());
        
        return LocalizationManager.Get("ability_improve_society_population_active_name", 
            new object[] { localizedValue });
    }
    
    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables = { 
                { "_cellId", _cell.ID }
            }
        };
    }
    
    public override void SetState(TaskTemplateSourceState state)
    {
        // Only the cell is restored; it is looked up again by the saved id.
        _cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
    }
}
