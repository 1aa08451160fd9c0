/*
 * Wraps a CellTask together with the CellContext that owns it. Most setters write through to the
 * task and then call NotifySubscribers so that subscribed views are marked dirty. SetTask binds a
 * task: it detaches any previous sources from their resource contexts, wraps the new task's
 * sources, adds a source for each price key that lacks one, registers them with ResourceContext
 * and initializes the task's abilities against the cell. UpdateProductivity turns each price into
 * a source's Production (when the price is non-negative) or Consumption (when it is negative).
 * Both are scaled by worker count, society taxes and the ModifierModifiers of the cell's assigned
 * tasks. The setters for Progress and Complexity also ask the cell to try to finish the task, and
 * DevelopmentLevel, PassiveBonusModifier and the expedition methods recompute productivity after
 * they change the task.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.Utils;
using UnityEngine;

public class CellTaskContext : Context
{
    /// <summary>
    /// The wrapped model that every property below reads from and writes to; it is replaced only
    /// through SetTask.
    /// </summary>
    private CellTask task;

    /// <summary>
    /// Per-resource source contexts keyed by resource id, built in SetTask over task.Sources, with
    /// each entry mapped back to its Source through x =&gt; x.source; UpdateProductivity writes
    /// Production or Consumption into these entries.
    /// </summary>
    public ContextDictionaryToDictionary<string, SourceContext, Source> Sources;

    //контекст клетки, которой принадлежит задача
    private CellContext cell;

    public CellTaskContext(CellTask t, CellContext _c)
    {
        // The cell is assigned before SetTask because SetTask initializes the abilities with it.
        this.cell = _c;
        SetTask(t);
    }

    public CellTask Task
    {
        get { return this.task; }
        private set { this.task = value; }
    }

    public int PrimaryPriority
    {
        get { return task.PrimaryPriority; }
    }

    public bool UpkeepForWonder
    {
        get { return task.UpkeepForWonder; }
    }

    public override Guid ModelID()
    {
        return task.ModelID;
    }

    /// <summary>
    /// This setter stores the value and notifies unconditionally, even when the value is unchanged,
    /// as do most setters that follow.
    /// </summary>
    public bool CancelableWhenEmpty
    {
        get
        {
            return task.CancelableWhenEmpty;
        }
        set
        {
            task.CancelableWhenEmpty = value;
            NotifySubscribers();
        }
    }

    public bool CancelableByImprovement
    {
        get
        {
            return task.CancelableByImprovement;
        }
        set
        {
            task.CancelableByImprovement = value;
            NotifySubscribers();
        }
    }

    public bool Endless
    {
        get
        {
            return task.Endless;
        }
        set
        {
            task.Endless = value;
            NotifySubscribers();
        }
    }

    public bool TaskEffect
    {
        get
        {
            return task.TaskEffect;
        }
        set
        {
            task.TaskEffect = value;
            NotifySubscribers();
        }
    }

    public bool PassiveEffect
    {
        get
        {
            return task.PassiveEffect;
        }
        
        set
        {
            task.PassiveEffect = value;
            NotifySubscribers();
        }
    }
    
    public string CancelEventId
    {
        get
        {
            return task.CancelEventId;
        }
        set
        {
            task.CancelEventId = value;
            NotifySubscribers();
        }
    }

    public string TutorialTooltipText
    {
        get { return task.TutorialTooltipText; }
        set
        {
            // An equal value skips notification; a null current value always falls through to
            // assignment and notification.
            if (task.TutorialTooltipText != null && task.TutorialTooltipText.Equals(value))
                return;
            task.TutorialTooltipText = value;
            NotifySubscribers();
        }
    }

    public int Capacity
    {
        get
        {
            return task.Capacity;
        }
        set
        {
            task.Capacity = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Changing Complexity can complete the task, so after notifying, the owning cell is asked to
    /// try to finish it.
    /// </summary>
    public int Complexity
    {
        get
        {
            return task.Complexity;
        }
        set
        {
            task.Complexity = value;
            NotifySubscribers();
            cell.TryToFinishTask(this);
        }
    }

    /// <summary>
    /// This setter writes the flag without calling NotifySubscribers, as do the Visible and
    /// ImprovementPricesBlocked setters.
    /// </summary>
    public bool Active
    {
        get
        {
            return task.Active;
        }
        set
        {
            task.Active = value;
        }
    }

    public string SourceTypeId
    {
        get
        {
            return this.task.SourceTypeId;
        }
    }

    public bool IsImprovement
    {
        get { return task.IsImprovement; }
    }

    public bool IsWonder
    {
        get { return task.IsWonder; }
    }

    public bool IsStrategicResource
    {
        get { return task.IsStrategicResource; }
    }

    public bool StrategicResourceExplored
    {
        get { return task.StrategicResourceExplored; }
        set
        {
            task.StrategicResourceExplored = value;
            NotifySubscribers();
        }
    }

    public bool Activated
    {
        get { return task.Activated; }
        set
        {
            task.Activated = value;
            NotifySubscribers();
        }
    }

    public bool Visible
    {
        get { return task.Visible; }
        set { task.Visible = value; }
    }

    /// <summary>
    /// Returns the task's characteristic collection itself, so edits through it reach the task
    /// without notification.
    /// </summary>
    public ICharacteristicCollection Has()
    {
        return task.Characteristics;
    }

    public float GetCharacteristic(CharacteristicType type)
    {
        return task.Characteristics[type];
    }

    public string GetCharacteristicState(CharacteristicType type)
    {
        return task.Characteristics.GetStateName(type);
    }

    public string GetCharacteristicStateAmount(CharacteristicType type)
    {
        return task.Characteristics.GetStateAmount(type);
    }

    /// <summary>
    /// Reads the current value and writes back the sum, e.g. 3 with delta -1.5 becomes 1.5; no
    /// notification is sent, and SetCharacteristic is the same.
    /// </summary>
    public void ChangeCharacteristic(CharacteristicType type, float delta)
    {
        task.Characteristics[type] = task.Characteristics[type] + delta;
    }
    
    public void SetCharacteristic(CharacteristicType type, float amount)
    {
        task.Characteristics[type] = amount;
    }

    public int Progress
    {
        get
        {
            return task.Progress;
        }
        // After storing and notifying, the cell checks whether the task is done, so raising
        // Progress can trigger completion inside this setter.
        set
        {
            task.Progress = value;
            NotifySubscribers();
            cell.TryToFinishTask(this);
        }
    }

    public int DeadlineTurn
    {
        get
        {
            return task.DeadlineTurn;
        }
        set
        {
            task.DeadlineTurn = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Событие пишется в надо ивенты при заверешении задачи
    /// </summary>
    public string FinalEventId
    {
        get
        {
            return task.FinalEventId;
        }
        set
        {
            task.FinalEventId = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Событие пишется в надо ивенты, если сроки задачи истекли
    /// </summary>
    public string FailEventId
    {
        get
        {
            return task.FailEventId;
        }
        set
        {
            task.FailEventId = value;
            NotifySubscribers();
        }
    }

    public string NotEnoughResourcesEventId
    {
        get { return task.NotEnoughResourcesEventId; }
        set
        {
            task.NotEnoughResourcesEventId = value;
            NotifySubscribers();
        }
    }

    public string TaskIconId
    {
        get
        {
            return task.TaskIconId;
        }
        set
        {
            // Compares against the current id with Equals, so an unchanged value sends no
            // notification; TaskBackgroundId, TaskIconExtraText and CalsatroId follow the same
            // pattern.
            if (task.TaskIconId.Equals(value))
                return;
            task.TaskIconId = value;
            NotifySubscribers();
        }
    }

    public string TaskBackgroundId
    {
        get
        {
            return task.TaskBackgroundId;
        }
        set
        {
            if (task.TaskBackgroundId.Equals(value))
                return;
            task.TaskBackgroundId = value;
            NotifySubscribers();
        }
    }

    public string TaskIconExtraText
    {
        get
        {
            return task.TaskIconExtraText;
        }
        set
        {
            if (task.TaskIconExtraText.Equals(value))
                return;
            task.TaskIconExtraText = value;
            NotifySubscribers();
        }
    }

    public string CalsatroId
    {
        get
        {
            return task.CalsatroId;
        }
        set
        {
            if (task.CalsatroId.Equals(value))
                return;
            task.CalsatroId = value;
            NotifySubscribers();
        }
    }

    public string WorkerAnimationId
    {
        get
        {
            return task.WorkerAnimationId;
        }
    }

    public string WorkerBackgroundId
    {
        get
        {
            return task.WorkerBackgroundId;
        }
    }

    public string TerrainId
    {
        get
        {
            return task.TerrainId;
        }
    }

    public string MapObjectId
    {
        get
        {
            return task.MapObjectId;
        }
    }

    public bool MapObjectSingle
    {
        get
        {
            return task.MapObjectSingle;
        }
    }

    public bool WorkerRequired
    {
        get
        {
            return task.WorkerRequired;
        }
    }

    /// <summary>
    /// Название задачи
    /// </summary>
    public string Name
    {
        get
        {
            return task.Name;
        }
    }

    /// <summary>
    /// Описание задачи (используется, например,  для подсказок)
    /// </summary>
    public string Description
    {
        get
        {
            return task.Description;
        }
        set
        {
            if (task.Description != null && task.Description.Equals(value))
                return;
            task.Description = value;
            NotifySubscribers();
        }
    }

    public string DynamicText
    {
        // Computed on every read by the task from this context and its cell rather than stored.
        get
        {
            return task.DynamicText(this, cell);
        }
    }
    
    /// <summary>
    /// Цены задачи (определяют затраты сырья/продукции)
    /// </summary>
    public Dictionary<string, float> Prices
    {
        // Each key is a resource id; SetTask creates a source for every key, and
        // UpdateProductivity treats a non-negative value as production and a negative one as
        // consumption.
        get
        {
            return task.Prices;
        }
        // Replacing the dictionary does not rebuild Sources, which are created from the price keys
        // only in SetTask.
        set
        {
            task.Prices = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Модификаторы цен на ресурсы
    /// </summary>
    public Dictionary<string, TaskPriceModifiers> PriceModifiers
    {
        get
        {
            return task.PriceModifiers;
        }
        set
        {
            task.PriceModifiers = value;
            NotifySubscribers();
        }
    }

    public bool ImprovementPricesBlocked
    {
        get { return task.ImprovementPricesBlocked; }
        set
        {
            task.ImprovementPricesBlocked = value;
        }
    }

    /// <summary>
    /// Коэффициент увеличения цены развития задачи, опциональный
    /// </summary>
    public float PriceModifier
    {
        get
        {
            return task.PriceModifier;
        }
        set
        {
            task.PriceModifier = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Длительность задачи
    /// </summary>
    public float DurationModifier
    {
        get
        {
            return task.DurationModifier;
        }
        set
        {
            task.DurationModifier = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Бонусный коэффициент
    /// </summary>
    public float BonusModifier
    {
        get
        {
            return task.BonusModifier;
        }
        set
        {
            task.BonusModifier = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Модификаторы модификаторов
    /// </summary>
    public ModifierModifiers ModifierModifiers
    {
        get
        {
            return task.ModifierModifiers;
        }
        set
        {
            task.ModifierModifiers = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Id улучшения, к которому строится задача
    /// </summary>
    public string TargetImprovementId
    {
        get
        {
            return task.TargetImprovementId;
        }
    }

    public string StrategicResourceId
    {
        get
        {
            return task.StrategicResourceId;
        }
    }

    public int DevelopmentLevel
    {
        get
        {
            return task.DevelopmentLevel;
        }
        set
        {
            // The strategic resource's bonus entries in the cell's resources are adjusted only
            // when the cell's expedition task has a StrategicResourceId equal to this task's Name;
            // otherwise only the level and this task's own productivity change.
            var expeditionTask = cell.FindTask(ExpeditionTaskTemplate.TaskName);
            if (expeditionTask != null && expeditionTask.StrategicResourceId == task.Name)
            {
                var strategicResource = GameContext.Current.StrategicResources[task.Name];
                foreach (var resourceAmount in strategicResource.Bonus)
                {
                    cell.CellResources[resourceAmount.ResourceId].Productivity -= resourceAmount.Amount * task.DevelopmentLevel * task.ExpeditionBonusBuff;
                    // The re-added contribution is amount × new level × expedition buff, so the
                    // buff stays part of that cell bonus. Example: amount 2, old level 3, buff 1.5
                    // removes 9 and adds 2 × 4 × 1.5 = 12 for level 4.
                    cell.CellResources[resourceAmount.ResourceId].Productivity += resourceAmount.Amount * value * task.ExpeditionBonusBuff;
                }
                // Cell-wide productivity is recalculated once, after all bonus entries have been
                // adjusted.
                cell.UpdateProductivity();
            }
            // The level is stored only after the loop, which reads task.DevelopmentLevel as the
            // old level; UpdateProductivity then uses the new level in the strategic-resource
            // formula.
            task.DevelopmentLevel = value;
            UpdateProductivity(cell.WorkersCount);
            NotifySubscribers();
        }
    }

    public float PassiveBonusModifier
    {
        get
        {
            return task.PassiveBonusModifier;
        }
        set
        {
            task.PassiveBonusModifier = value;
            UpdateProductivity(cell.WorkersCount);
            NotifySubscribers();
        }
    }
    
    public void AddExpeditionModifier(int percent)
    {
        // Scales the modifier by 1 + percent/100, so repeated calls compound: 20 turns 1 into 1.2,
        // and a second 20 gives 1.44.
        var p = 1 + percent * 0.01f;
        task.ExpeditionModifier *= p;
        UpdateProductivity(cell.WorkersCount);
        NotifySubscribers();
    }

    public void RemoveExpeditionModifier(int percent)
    {
        // Divides by the same factor instead of subtracting, so this undoes exactly one matching
        // add up to float rounding, e.g. 1.44 with 20 becomes 1.2.
        var p = 1 / (1 + percent * 0.01f);
        task.ExpeditionModifier *= p;
        UpdateProductivity(cell.WorkersCount);
        NotifySubscribers();
    }

    public void AddExpeditionBonusBuff(int percent)
    {
        var p = 1 + percent * 0.01f;
        var expeditionTask = cell.FindTask(ExpeditionTaskTemplate.TaskName);
        // When the expedition task targets this resource, the cell bonus at the current buff is
        // swapped for one at buff × p. Example: amount 2, level 3, buff 1, percent 50 subtracts 6
        // and adds 9, and the buff then becomes 1.5.
        if (expeditionTask != null && expeditionTask.StrategicResourceId == task.Name)
        {
            var strategicResource = GameContext.Current.StrategicResources[task.Name];
            foreach (var resourceAmount in strategicResource.Bonus)
            {
                cell.CellResources[resourceAmount.ResourceId].Productivity -= resourceAmount.Amount * task.DevelopmentLevel * task.ExpeditionBonusBuff;
                cell.CellResources[resourceAmount.ResourceId].Productivity += resourceAmount.Amount * task.DevelopmentLevel * task.ExpeditionBonusBuff * p;
            }
            cell.UpdateProductivity();
        }
        // Updated after the loop, because the loop needs the old buff to remove the old
        // contribution.
        task.ExpeditionBonusBuff *= p;
        UpdateProductivity(cell.WorkersCount);
        NotifySubscribers();
    }

    public void RemoveExpeditionBonusBuff(int percent)
    {
        // Mirrors AddExpeditionBonusBuff with factor 1/(1 + percent/100); continuing the example,
        // buff 1.5 with percent 50 gives p = 2/3, subtracts 9, adds 6 and returns the buff to 1.
        var p = 1 / (1 + percent * 0.01f);
        var expeditionTask = cell.FindTask(ExpeditionTaskTemplate.TaskName);
        if (expeditionTask != null && expeditionTask.StrategicResourceId == task.Name)
        {
            var strategicResource = GameContext.Current.StrategicResources[task.Name];
            foreach (var resourceAmount in strategicResource.Bonus)
            {
                cell.CellResources[resourceAmount.ResourceId].Productivity -= resourceAmount.Amount * task.DevelopmentLevel * task.ExpeditionBonusBuff;
                cell.CellResources[resourceAmount.ResourceId].Productivity += resourceAmount.Amount * task.DevelopmentLevel * task.ExpeditionBonusBuff * p;
            }
            cell.UpdateProductivity();
        }
        task.ExpeditionBonusBuff *= p;
        UpdateProductivity(cell.WorkersCount);
        NotifySubscribers();
    }

    public float ExpeditionBonusBuff
    {
        get
        {
            return task.ExpeditionBonusBuff;
        }
    }

    public void SetTask(CellTask t)
    {
        this.task = t;

        // When rebinding, each old source is removed from its resource's context, loses its
        // subscribers and is detached from its Source before the dictionary is cleared, so the
        // resource contexts stop holding the previous task's sources.
        if (Sources != null)
        {
            foreach (KeyValuePair<string, SourceContext> entry in Sources)
            {
                ResourceContext.ContextForResource(entry.Key).RemoveSource(entry.Value);
                entry.Value.UnsubscribeAll();
                entry.Value.source = null;
            }
            Sources.Clear();
        }

        // A fresh wrapper over the new task's Sources; Sync then wraps each existing Source in a
        // SourceContext.
        Sources = new ContextDictionaryToDictionary<string, SourceContext, Source>(task.Sources, x => x.source);
        Sources.Sync(v => new SourceContext(v));

        // Each price key without a synced source gets one created from the task and its
        // SourceTypeId; keys that already have one are left alone.
        foreach (var resourceId in this.Prices.Keys)
        {
            if (Sources.ContainsKey(resourceId))
                continue;
            var source = SourceContext.Create(task, task.SourceTypeId);
            Sources.Add(resourceId, source);
        }

        // Registration happens only after the dictionary is complete, so both synced and newly
        // created sources are added to their resource contexts.
        foreach (KeyValuePair<string, SourceContext> entry in Sources)
        {
            ResourceContext.ContextForResource(entry.Key).AddSource(entry.Value);
        }

        // These getters read the task that was just assigned, so its abilities are initialized
        // with the cell and the new task.
        foreach (TriggeredAbility ability in TriggeredAbilities)
        {
            ability.Initialize(cell, t);
        }

        foreach (var ability in ActivatedAbilities)
        {
            ability.Initialize(cell, t);
        }

        NotifySubscribers();
    }

    public void SwitchSourceId(string newSource)
    {
        // Null or empty ids are logged and ignored; neither NotifySubscribers nor
        // UpdateProductivity of this context is called here, only each SourceContext notifies.
        if (string.IsNullOrEmpty(newSource))
        {
            Debug.LogError("Tryed to set null source");
            return;
        }
        this.task.SourceTypeId = newSource;
        foreach (KeyValuePair<string, SourceContext> entry in Sources)
        {
            entry.Value.source.SourceTypeId = newSource;
            entry.Value.NotifySubscribers();
        }
    }

    public void UpdateProductivity(int workers, float societyModifier, List<CellTaskContext> modifierModifiers)
    {
        // Price keys without a source are skipped; with zero workers the production or consumption
        // is set to 0, since every formula below multiplies by workers.
        foreach (var kv in Prices)
        {
            if (!Sources.ContainsKey(kv.Key))
                continue;
            if (kv.Value >= 0)
            {
                if (workers == 0)
                {
                    Sources[kv.Key].Production = 0;
                    continue;
                }
                // For explored strategic resources, the base price plus the region bonus is scaled
                // by development level, passive bonus, society modifier, the global
                // InefficiencyModifier and the cell's geographic multiplier.
                if (IsStrategicResource && StrategicResourceExplored)
                {
                    var inefficiencyModifier = GameContext.Current.Events["Globals"].Get<float>("InefficiencyModifier");
                    var resourceGeoBonus = 1f;
                    // Debuffs are percentages, so a debuff of 10 would give a factor of 0.9; the
                    // first factor replaces the initial 1 and the later ones multiply onto it.
                    if (cell.HasTask(DriedWellTaskTemplate.TaskName)) resourceGeoBonus = 1 - 0.01f * DriedWellTaskTemplate.Debuff;
                    if (cell.HasTask(SwampRegionTaskTemplate.TaskName)) resourceGeoBonus *= 1 - 0.01f * SwampRegionTaskTemplate.ResourceDebuff;
                    if (cell.HasTask(SandRegionTaskTemplate.TaskName)) resourceGeoBonus *= 1 - 0.01f * SandRegionTaskTemplate.ResourceDebuff;
                    if (cell.HasTask(HapiTaskTemplate.TaskName)) resourceGeoBonus *= 1 + HapiTaskTemplate.Bonus;
                    // Counts assigned tasks whose names start with Sneferu_House_ and are shorter
                    // than 20 characters; the bonus compounds per house, so 5 percent with two
                    // houses gives 1.05² = 1.1025.
                    var sneferuHouseCount = cell.AssignedTasks.ToArray().Count(x => x.Name.StartsWith("Sneferu_House_") && x.Name.Length < 20);
                    if (sneferuHouseCount > 0) resourceGeoBonus *= Mathf.Pow(1 + Global.SneferuHouseBonus * 0.01f, sneferuHouseCount);

                    var strRegionBonus = cell.GetStrategicResourceBonusFromRegion();
                    var f1 = (kv.Value + strRegionBonus) * DevelopmentLevel * PassiveBonusModifier * societyModifier * inefficiencyModifier * resourceGeoBonus;

                    float add = 0;
                    float mult = 1;
                    // Each assigned task with modifier modifiers for this resource and source type
                    // adds to add and multiplies into mult. Example: f1 4, add 1, mult 1.5 and 2
                    // workers give (4 + 1) × 1.5 × 2 = 15.
                    foreach (var m in modifierModifiers)
                    {
                        ModifierModifiersValue value = m.GetModifierModifiers(kv.Key, task.SourceTypeId);
                        if (value == null)
                            continue;

                        add += value.AddModifier;
                        mult *= value.TotalMultiplyModifier;
                    }
                    Sources[kv.Key].Production = (f1 + add) * mult * workers;
                }
                else
                {
                    // Outside the strategic path, a temple or palace of the builds source type
                    // gets the global TempleBonusModifier, and a builds task whose cell resource
                    // is inactive gets factor 0 and produces nothing for it.
                    var templeBonusModifier = task.SourceTypeId == "builds"
                                              && (task.Name == "temple" || task.Name == "palace")
                        ? GameContext.Current.TempleBonusModifier
                        : 1;
                    if (task.SourceTypeId == "builds" && !cell.CellResources[kv.Key].Active)
                        templeBonusModifier = 0;
                    // Improvement bonuses, added then multiplied, apply only to the builds source
                    // type; other source types keep a newly constructed TaskPriceModifiers.
                    var improvementModifiers = new TaskPriceModifiers();
                    if (task.SourceTypeId == "builds")
                        improvementModifiers = GameContext.Current.GetImprovementModifiers(task.Name)
                            .GetResourceModifierFor(kv.Key, ImprovementModifiersType.Bonus);
                    var f1 = (kv.Value + improvementModifiers.AddModifier) * improvementModifiers.MultiplyModifier
                        * templeBonusModifier * cell.ProductivityModifier * societyModifier;

                    float add = 0;
                    float mult = 1;
                    foreach (var m in modifierModifiers)
                    {
                        ModifierModifiersValue value = m.GetModifierModifiers(kv.Key, task.SourceTypeId);
                        if (value == null)
                            continue;

                        add += value.AddModifier;
                        mult *= value.TotalMultiplyModifier;
                    }
                    Sources[kv.Key].Production = (f1 + add) * mult * workers;
                }
            }
            else
            {
                if (workers == 0)
                {
                    Sources[kv.Key].Consumption = 0f;
                    continue;
                }
                // A negative price becomes positive consumption of -price × workers × discounts.
                // The discounts apply only to the building source type's improvement or wonder
                // task, and every other case uses 1. Example: price -3, 2 workers and discount 0.8
                // give 4.8.
                var itemCostMultiplier = task.SourceTypeId == "building" && task.Name == "task_improvement_progress_name"
                    ? GameContext.Current.ImprovementCostDiscount
                    : 1;
                var templeCostMultiplier = task.SourceTypeId == "building" && task.Name == "task_improvement_progress_name"
                                           && (task.TargetImprovementId == "temple" || task.TargetImprovementId == "palace")
                    ? GameContext.Current.TempleCostDiscount
                    : 1;
                var itemCost = task.SourceTypeId == "building" && task.Name == "task_wonder_progress_name"
                    ? PriceModifier * GameContext.Current.WonderCostDiscount
                    : 1;
                Sources[kv.Key].Consumption = -kv.Value * workers * itemCostMultiplier * itemCost * templeCostMultiplier;
            }
        }
    }

    public void UpdateProductivityForCell()
    {
        cell.UpdateProductivity();
    }

    public void UpdateProductivity(int workers)
    {
        // Collects the cell's tax modifier and every assigned task with non-null
        // ModifierModifiers, which can include this task, then runs the full calculation.
        var societyModifier = SocietyController.GetSocietyTaxesModifier(cell);
        var modifierModifiers = cell.AssignedTasks.Where(t => t.ModifierModifiers != null).ToList();
        UpdateProductivity(workers, societyModifier, modifierModifiers);
    }

    public void UpdateMapState()
    {
        // Does nothing when the task has no TerrainId; otherwise the current map view activates
        // that terrain at this cell's ID.
        if (!String.IsNullOrEmpty(task.TerrainId))
        {
            MapViewController.GetCurrent().ActivateTerrain(cell.ID, task.TerrainId);
        }
    }

    public List<TriggeredAbility> TriggeredAbilities
    {
        get
        {
            return task.TriggeredAbilities;
        }
        set
        {
            // Assigning a list initializes every ability in it against the cell and task before
            // notifying, matching what SetTask does when a task is bound.
            task.TriggeredAbilities = value;
            foreach (TriggeredAbility ability in task.TriggeredAbilities)
            {
                ability.Initialize(cell, task);
            }
            NotifySubscribers();
        }
    }

    public List<ActivatedAbility> ActivatedAbilities
    {
        get
        {
            return task.ActivatedAbilities;
        }
        set
        {
            task.ActivatedAbilities = value;
            foreach (ActivatedAbility ability in task.ActivatedAbilities)
            {
                ability.Initialize(cell, task);
            }
            NotifySubscribers();
        }
    }

    public ModifierModifiersValue GetModifierModifiers(string resourceId, string sourceTypeId)
    {
        // Returns null when the task has no modifier modifiers, and UpdateProductivity skips such
        // tasks.
        if (task.ModifierModifiers == null)
            return null;

        return task.ModifierModifiers.GetModifier(resourceId, sourceTypeId);
    }

    public void AddModifierModifiers(Dictionary<string, TaskPriceModifiers> resourcesModifiers, List<string> sourceTypeIds)
    {
        // The container is created on first use and only missing source type ids are appended; for
        // each resource the additive value is overwritten and the multiplier list is replaced with
        // the single given value, so repeated calls replace values rather than stack them.
        if (task.ModifierModifiers == null)
            task.ModifierModifiers = new ModifierModifiers();

        foreach (var sourceTypeId in sourceTypeIds)
        {
            if (task.ModifierModifiers.SourceTypeIds.Contains(sourceTypeId))
                continue;

            task.ModifierModifiers.SourceTypeIds.Add(sourceTypeId);
        }

        foreach (var resourceModifiers in resourcesModifiers)
        {
            if (!task.ModifierModifiers.Modifiers.ContainsKey(resourceModifiers.Key))
                task.ModifierModifiers.Modifiers.Add(resourceModifiers.Key, new ModifierModifiersValue());

            var modifiersValue = task.ModifierModifiers.Modifiers[resourceModifiers.Key];
            modifiersValue.AddModifier = resourceModifiers.Value.AddModifier;

            modifiersValue.MultiplyModifier.Clear();
            modifiersValue.MultiplyModifier.Add(resourceModifiers.Value.MultiplyModifier);
        }

        // The whole cell is recalculated and notified, because UpdateProductivity applies every
        // assigned task's modifier modifiers, not just this task's own.
        cell.UpdateProductivity();
        cell.NotifySubscribers();
    }
}
