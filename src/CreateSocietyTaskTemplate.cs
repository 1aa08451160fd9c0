/*
 * Builds the endless task shown on a society's cell: a localized description plus the abilities
 * the player can use on that society, covering diplomacy, war, joining, patronage, a curse, region
 * info and colonization. The constructor derives four flags from the cell ID and the society's
 * origin cult. Together with the switches on the "Globals" event, these flags decide whether war
 * actions and relation improvement are allowed. Each ability pairs a text builder, visibility and
 * usability predicates, and an effect, and most effects also set the "InteractedPlayerWithSociety"
 * flag. GetState and SetState persist the society and cell by ID together with the four flags, so
 * a restored template behaves like the one that was saved.
 */
using System.Linq;
using UnityEngine;
using Object = System.Object;

/// <summary>
/// One instance is bound to a single society and cell, and every lambda below captures those fields
/// rather than copies of them.
/// </summary>
public class CreateSocietyTaskTemplate : TaskTemplateSource
{
    /// <summary>
    /// Passed to Template.Name as the task's name and kept public so other code can identify tasks
    /// built from this template.
    /// </summary>
    public static readonly string TaskName = "task_create_society_name";

    /// <summary>
    /// The society and cell described by the template; SetState replaces both by looking up their
    /// saved IDs.
    /// </summary>
    private SocietyContext _society;
    private CellContext _cell;
    private Events.EgyptUnionTrialFailed _egyptUnionTrialFailed;
    /// <summary>
    /// True when the cell ID neither starts with "ED0" nor equals "ED10"; while it is true, the
    /// NewKingdom war-action switch does not block war actions.
    /// </summary>
    private bool _ignoreNewKingdomEvent;
    /// <summary>
    /// Exact complement of _ignoreNewKingdomEvent. Example: "ED05" gives this true and the other
    /// false, while "ED11" gives the reverse. "ED10" needs its own equality test because it does
    /// not start with "ED0".
    /// </summary>
    private bool _availableAtCivilWarEvent;
    /// <summary>
    /// Only "ED09" sets this. Since "ED09" also starts with "ED0", it is available at the civil war
    /// event too, and this flag cancels that exemption in WarActionsAvailable.
    /// </summary>
    private bool _civilWarEventUpperEgyptOrigin;
    /// <summary>
    /// True for any society whose origin cult is not "upper_egypt"; such societies are never
    /// blocked from improving relations by the civil-war switch.
    /// </summary>
    private bool _ignoreMenesProjectRelationImproveBlock;

    public CreateSocietyTaskTemplate(SocietyContext society, CellContext cell)
    {
        _society = society;
        _cell = cell;
        // The flags are computed once here, then saved and restored by GetState and SetState
        // rather than recomputed from the cell.
        _ignoreNewKingdomEvent = !cell.ID.StartsWith("ED0", System.StringComparison.Ordinal) && cell.ID != "ED10";
        _availableAtCivilWarEvent = cell.ID.StartsWith("ED0", System.StringComparison.Ordinal) || cell.ID == "ED10";
        _civilWarEventUpperEgyptOrigin = cell.ID == "ED09";
        _ignoreMenesProjectRelationImproveBlock = _society.OriginCultId != "upper_egypt";
    }

    /// <summary>
    /// Lazily caches the event. Because the cast uses 'as', a lookup that yields another type
    /// leaves the field null, so the lookup is repeated on the next read.
    /// </summary>
    private Events.EgyptUnionTrialFailed EgyptUnionTrialFailed
    {
        get { return _egyptUnionTrialFailed ?? (_egyptUnionTrialFailed = GameContext.Current.Events["EgyptUnionTrialFailed"] as Events.EgyptUnionTrialFailed); }
    }

    /// <summary>
    /// Not cached: every read looks up the "Globals" event again, so the war-action switches are
    /// read fresh on each check.
    /// </summary>
    private Events.Globals _globals
    {
        get { return GameContext.Current.Events["Globals"] as Events.Globals; }
    }

    /// <summary>
    /// Each builder call configures one part of the template, and the activated abilities are
    /// registered in the order they are chained below.
    /// </summary>
    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((ctx, cell) =>
            {
                // On the city map the population line is left empty; elsewhere it shows this
                // cell's population and its increment.
                var population = _society.IsOnCityMap
                    ? string.Empty
                    : LocalizationManager.Get("tribe_population_text", _society.PopulationStringPerCell(_cell.ID), _society.PopulationIncrementString);

                // Evaluated once per text build and used for both the non-colonized branch and the
                // full description below.
                var playerControlled = SocietyController.Instance.MemphisNomControlledByPlayer();

                // Non-colonized societies get a short text and return early, so the header,
                // defense, diplomacy and action lines are never built for them.
                if (_society.NonColonized)
                {
                    var descr = LocalizationManager.Get("task_create_society_non_colonized_tribe_info", Global.GetRegionName(_cell.ID), population);
                    if (!playerControlled)
                        descr += LocalizationManager.Get("task_create_society_tribe_need_egypt_union_text");
                    return descr;
                }

                var header = LocalizationManager.Get("explore_independent_tribe_title", _society.GetCultName(true, CultNameContext.MapSocietyInfoIcon));
                // The header is wrapped in a rich-text color tag before it is inserted into the
                // format.
                header = string.Format("<color=blue>{0}</color>", header);

                // Societies on the city map use a format without the region name; the others
                // prepend it.
                var cultName = _society.IsOnCityMap
                    ? LocalizationManager.Get("task_create_society_tribe_descr", _society.ControlTypeName, _society.ActivityPeopleName)
                    : LocalizationManager.Get("task_create_society_tribe_egypt_descr", Global.GetRegionName(cell.ID), _society.ControlTypeName, _society.ActivityPeopleName);

                // The defense text is dropped once the player controls the Memphis nom.
                var defense = playerControlled ? string.Empty : _society.GetDefenseText(_cell.ID);
                // Off the city map and without Memphis control, the diplomacy slot shows the
                // union-needed text instead of the relation name.
                var showRelationship = !_society.IsOnCityMap && !playerControlled;
                var diplomacy = showRelationship ? LocalizationManager.Get("task_create_society_tribe_need_egypt_union_text") : _society.RelationToPlayerName;
                // GetActionResults may return an empty string; Dependent societies get the
                // subjugated tooltip appended in either case.
                var actions = this.GetActionResults();
                if (_society.ControlType == SocietyControlType.Dependent)
                {
                    actions += LocalizationManager.Get("task_create_society_subjugated_tooltip");
                }
                // The six values fill the format's placeholders in this order: header, cult name,
                // population, defense, diplomacy, actions.
                return LocalizationManager.Get("task_create_society_tribe_format", header, cultName, population, defense, diplomacy, actions);
            })
            .WithParameters(p =>
            {
                // Endless marks the task as having no end, and the background and icon come from
                // the society.
                p.Endless = true;
                p.TaskBackgroundId = _society.BackgroundId;
                p.TaskIconId = _society.CultIconId;
            })
            .AssignRule(p =>
            {
                // No worker has to be assigned for the task to take effect.
                p.WorkerRequired = false;
                p.Effect = () => new CreateTaskEffect();
            })
            .TriggeredAbility(p =>
            {
                // This text is assigned directly instead of through LocalizationManager; the
                // ability's effect recalculates the society's taxes under the timing rule added
                // below.
                p.Text = "Эффект зависит от уровня контроля над социумом";
                p.Effect = () => new UpdateSocietyTaxesEffect();
                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_explore_society_name";
                p.DynamicText = source => LocalizationManager.Get("ability_explore_society_name");
                p.Effect = () => new ExploreSocietyEffect();
                // Exploration is offered for every colonized society, with no Memphis-control
                // check.
                p.VisibleCondition = ctx => !_society.NonColonized;
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_improve_relation_society_name"; // Улучшить отношения
                p.DynamicText = source =>
                {
                    // The improvement amount and its cost both come from
                    // ImproveRelationWithSocietyTaskTemplate for the acting cell, and the amount
                    // is shown with at most one decimal.
                    var amount = GetRelationGrowString(ImproveRelationWithSocietyTaskTemplate.GetRelationImprovementValue(source.Cell, _society));
                    var cost = ImproveRelationWithSocietyTaskTemplate.GetImprovementCostText(_society, source.Cell);
                    var additionalInfo = string.Empty;

                    var assimilation = GameContext.Current.GetEvent<Events.QuestAssimilation>();
                    // The bonus line appears only while the assimilation quest runs and the
                    // per-worker bonus times the worker count is positive. With zero workers the
                    // product is 0 and no line is added.
                    if (assimilation.IsRun && (assimilation.FromRelationImprovementBonus * source.Cell.WorkersCount) > 0)
                    {
                        additionalInfo = LocalizationManager.Get("quest_assimilation_relation_improvement_bonus", assimilation.FromRelationImprovementBonus * source.Cell.WorkersCount);
                    }

                    // When diplomacy is blocked, the block message is appended to the cost on a
                    // new line.
                    if (source.Cell.SocietyContext.DiplomacyBlocked)
                    {
                        var message = LocalizationManager.Get("society_diplomacy_blocked_text");
                        cost = string.Format("{0}\n{1}", cost, message);
                    }

                    // A Controlled society of the "egyptians" race uses a different text key with
                    // the same three arguments.
                    var abilityName = _society.RaceId == "egyptians" && _society.ControlType == SocietyControlType.Controlled
                        ? "ability_improve_relation_egyptian_society_name"
                        : "ability_improve_relation_society_name";
                    
                    var text = LocalizationManager.Get(abilityName, amount, additionalInfo, cost);
                    
                    // At a relation level of 100 (within float tolerance) the maximum note is
                    // appended; the Condition below rejects that level as well.
                    if (Mathf.Approximately(_society.PlayerRelationship().Level, 100f))
                        text += LocalizationManager.Get("ability_improve_relation_society_maximum");
                    
                    text += GetTextWhyImproveRelationBlocked();
                    
                    return text;
                };
                // The ability effect runs first, followed by the action that records the
                // interaction flag.
                p.Effect = () => new CompoundEffect(new SocietyActiveAbilitiesEffect(_society, "ability_improve_relation_society_name"),
                    new ActionOnResolveEffect(() =>
                    {
                        GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                    }));
                p.VisibleCondition = ctx => !_society.NonColonized && this.MemphisNomControlled();
                // The blocked check reads the acting cell's society, while the level check reads
                // the bound society. Usability also needs the level below 100 and relation
                // improvement not blocked by the civil war.
                p.Condition = ctx => !ctx.SocietyContext.DiplomacyBlocked && _society.PlayerRelationship().Level < 100f && this.ImproveRelationshipAvailable();
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_trade_society_name"; // Торговать
                p.DynamicText = source =>
                {
                    // Any relation other than "hostile" leaves this empty; otherwise it starts
                    // with the unavailable text, and further warnings are appended to it.
                    var wrongTaxType = IsRelationshipNeutralOrBetter() ? string.Empty : LocalizationManager.Get("ability_society_trade_unavailable_name");

                    var addRelationImprovementText = string.Empty;
                    var assimilation = GameContext.Current.GetEvent<Events.QuestAssimilation>();
                    if (assimilation.IsRun && (assimilation.FromTradeBonus * source.Cell.WorkersCount) > 0)
                    {
                        addRelationImprovementText = LocalizationManager.Get("quest_assimilation_relation_improvement_bonus", assimilation.FromTradeBonus * source.Cell.WorkersCount);
                    }

                    if (source.Cell.SocietyContext.DiplomacyBlocked)
                    {
                        var message = LocalizationManager.Get("society_diplomacy_blocked_text");
                        wrongTaxType = string.Format("{0}\n{1}", wrongTaxType, message);
                    }
                    
                    wrongTaxType += GetTextWhyImproveRelationBlocked();

                    // The income text depends on whether the acting cell already carries a trade
                    // task; the relation gain comes from TradeSocietyTaskTemplate.
                    return LocalizationManager.Get("ability_society_trade_name",
                        TradeSocietyTaskTemplate.GetProductionIncomeText(_society, _cell, source.Cell.HasTask(TradeSocietyTaskTemplate.TaskName)),
                        GetRelationGrowString(TradeSocietyTaskTemplate.GetRelationshipGrowValue(_society, source.Cell)),
                        addRelationImprovementText,
                        wrongTaxType);
                };
                p.Condition = cell => IsRelationshipNeutralOrBetter() && !cell.SocietyContext.DiplomacyBlocked && this.ImproveRelationshipAvailable();
                // Trade is offered only to Independent, colonized societies.
                p.VisibleCondition = cell => !_society.NonColonized && _society.ControlType == SocietyControlType.Independent && this.MemphisNomControlled();
                p.Effect = () => new CompoundEffect(new SocietyActiveAbilitiesEffect(_society, "ability_trade_society_name"),
                    new ActionOnResolveEffect(() =>
                    {
                        GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                    }));
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_raid_society_name";
                p.DynamicText = source =>
                {
                    // The base raid text comes first, then the union warning and any war-disabled
                    // text are appended.
                    var description = RaidSocietyTaskTemplate.GetRaidAbilityText(source.Cell, false, RaidSocietyTaskTemplate.RaidDuration);
                    description += this.GetEgyptUnionRunWarning(source.Cell);
                    description += GetWarActionsDisabledText(source.Cell, "raid");

                    // The already-raided message takes precedence, so at most one of these two
                    // notes is shown.
                    if (IsSocietyAlreadyRaidByPlayer())
                    {
                        description += LocalizationManager.Get("ability_raid_society_disabled_already_raid");
                    }
                    else if (IsSocietyAlreadyAttacked())
                    {
                        description += LocalizationManager.Get("ability_war_action_society_disabled_one_at_time");
                    }

                    return description;
                };
                p.VisibleCondition = context =>
                {
                    // Hidden while the cell carries the under-attack task, and for Controlled or
                    // Dependent societies.
                    return !_society.NonColonized
                           && context.AssignedTasks.All(x => x.Name != "task_cell_under_society_attack_name")
                           && context.SocietyContext.ControlType != SocietyControlType.Controlled
                           && context.SocietyContext.ControlType != SocietyControlType.Dependent
                           && this.MemphisNomControlled();
                };
                // Raids need no running Egypt union for this cell, war actions allowed for "raid",
                // and no attack already in progress.
                p.Condition = ctx => !this.IsEgyptUnionRun(ctx) && this.WarActionsAvailable(ctx, "raid") && !IsSocietyAlreadyAttacked();
                p.Effect = () => new CompoundEffect(
                    new SocietyActiveAbilitiesEffect(_society, "ability_raid_society_name"),
                    new ActionOnResolveEffect(() =>
                    {
                        GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                    }));
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_subjugation_society_name";
                p.DynamicText = (source) =>
                {
                    var description = SubjugationSocietyTaskTemplate.GetTaskDescription(_society, false, SubjugationSocietyTaskTemplate.SubjugationDuration, source.Cell);
                    // The requirement note checks the bound _cell, while the other warnings use
                    // the acting cell.
                    if (!CanBeSubjugated(_cell))
                    {
                        description += this.RequireLandOfAncestors();
                    }

                    description += this.GetEgyptUnionRunWarning(source.Cell);
                    description += GetWarActionsDisabledText(source.Cell, "subjugation");

                    if (IsSocietyAlreadyAttacked())
                    {
                        description += LocalizationManager.Get("ability_war_action_society_disabled_one_at_time");
                    }
                    
                    return description;
                };
                p.VisibleCondition = context =>
                {
                    // Subjugation is shown only on city cells of Independent, colonized societies.
                    return !_society.NonColonized
                           && context.CityCell
                           && context.AssignedTasks.All(x => x.Name != "task_cell_under_society_attack_name")
                           && context.SocietyContext.ControlType == SocietyControlType.Independent
                           && this.MemphisNomControlled();
                };
                p.Effect = () => new CompoundEffect(
                    new SocietyActiveAbilitiesEffect(_society, "ability_subjugation_society_name"),
                    new ActionOnResolveEffect(() =>
                    {
                        GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                    }));
                // Because VisibleCondition already requires CityCell, the first clause in practice
                // only passes on the society's origin cell.
                p.Condition = source => (source.IsSocietyOrigin || !source.CityCell) && this.IsEgyptUnionRun(source) == false && this.WarActionsAvailable(source, "subjugation") && !IsSocietyAlreadyAttacked();
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_annexation_society_name";
                p.DynamicText = (source) =>
                {
                    var description = AnnexationSocietyTaskTemplate.GetTaskDescription(_cell, false, AnnexationSocietyTaskTemplate.AnnexationDuration);

                    description += this.GetEgyptUnionRunWarning(source.Cell);
                    description += GetWarActionsDisabledText(source.Cell, "annexation");

                    if (IsSocietyAlreadyAttacked())
                    {
                        description += LocalizationManager.Get("ability_war_action_society_disabled_one_at_time");
                    }

                    return description;
                };
                p.VisibleCondition = context =>
                {
                    return !_society.NonColonized
                           && context.AssignedTasks.All(x => x.Name != "task_cell_under_society_attack_name")
                           && context.SocietyContext.ControlType != SocietyControlType.Controlled
                           && this.MemphisNomControlled();
                };
                p.Effect = () => new CompoundEffect(
                    new SocietyActiveAbilitiesEffect(_society, "ability_annexation_society_name"),
                    new ActionOnResolveEffect(() =>
                    {
                        GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                    }));
                // Annexation additionally requires the "tech_chiefdoms" technology to be explored.
                p.Condition = source => GameContext.Current.Techs["tech_chiefdoms"].Explored && !this.IsEgyptUnionRun(source) && this.WarActionsAvailable(source, "annexation") && !IsSocietyAlreadyAttacked();
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_join_society_name";
                p.DynamicText = source =>
                {
                    // 100 is passed as the level the warning asks for, matching the
                    // IsRelationshipMaxPossible check.
                    var notMaximumRelationWarning = IsRelationshipMaxPossible() ? string.Empty : LocalizationManager.Get("ability_join_society_unavailable_text", 100);

                    var techMissedNotification = string.Empty;
                    if (!GameContext.Current.Techs["tech_chiefdoms"].Explored)
                    {
                        // The missing-technology line names "tech_chiefdoms" by its display name
                        // and stays empty once it is explored.
                        techMissedNotification = LocalizationManager.Get("ui_wonder_technology_required_text", GameContext.Current.Techs["tech_chiefdoms"].Name);
                    }

                    var joinText = LocalizationManager.Get(
                        "ability_join_society_name",
                        _society.GetCultName(true, CultNameContext.Map),
                        JoinSocietyTaskTemplate.GetJoinPossibility(_society, source.Cell),
                        JoinSocietyTaskTemplate.GetExtraEffect() + JoinSocietyTaskTemplate.GetJoinCostText(_society, source.Cell),
                        notMaximumRelationWarning,
                        techMissedNotification,
                        JoinSocietyTaskTemplate.GetJoinPossibilityIncrement(_society, _cell).ToString("0.#"));

                    return joinText;
                };
                // Joining needs the floored relation level at 100 and the "tech_chiefdoms"
                // technology.
                p.Condition = cell => this.IsRelationshipMaxPossible() && GameContext.Current.Techs["tech_chiefdoms"].Explored;
                p.VisibleCondition = cell => !_society.NonColonized && _society.ControlType != SocietyControlType.Controlled && this.MemphisNomControlled();
                p.Effect = () => new CompoundEffect(new SocietyActiveAbilitiesEffect(_society, "ability_join_society_name"),
                    new ActionOnResolveEffect(() =>
                    {
                        GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                    }));
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_patronize_society_name";
                p.DynamicText = source =>
                {
                    // The warning is empty at maximum relation; the cost text is computed with 0f
                    // as its third argument.
                    var notMaximumRelationWarning = IsRelationshipMaxPossible() ? string.Empty : LocalizationManager.Get("ability_patronize_society_not_available", 100);
                    var patronizeText = LocalizationManager.Get(
                        "ability_patronize_society_begin",
                        PatronizeSocietyTaskTemplate.GetExtraEffect(), /* {0} */
                        PatronizeSocietyTaskTemplate.GetPatronizeCostText(_society, source.Cell, 0f), /* {1} */
                        notMaximumRelationWarning /* {2} */);

                    return patronizeText;
                };
                p.Condition = cell => this.IsRelationshipMaxPossible();
                // Unlike most abilities, patronage does not check NonColonized; it needs a city
                // cell and an Independent society.
                p.VisibleCondition = cell => cell.CityCell && _society.ControlType == SocietyControlType.Independent && this.MemphisNomControlled();
                // Instead of a SocietyActiveAbilitiesEffect, this creates the patronage task on
                // the resolving cell directly, then refreshes that cell's productivity and records
                // the interaction.
                p.Effect = () => new ActionOnResolveEffect(ctx =>
                {
                    var task = new PatronizeSocietyTaskTemplate(_society, ctx);
                    TaskTemplate.CreateTaskFrom<PatronizeSocietyTaskTemplate>(task, ctx, t =>
                    {
                        t.SourceTypeId = "diplomacy";
                        // The luxury cost is stored negated, so the price acts as a deduction.
                        t.Prices.Add("luxury", -PatronizeSocietyTaskTemplate.GetLuxuryCost(_society, ctx));
                    }, false);
                    ctx.UpdateProductivity();
                    
                    GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                });
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_seth_curse_society_name";
                p.DynamicText = source => SethCurseTaskTemplate.GetDescription(false, _cell);
                // The curse is offered only when the selected start-bonus cult is "Seth".
                p.VisibleCondition = ctx => !_society.NonColonized && Global.SelectedStartBonusCult == "Seth" && this.MemphisNomControlled();
                p.Effect = () => new CompoundEffect(new SocietyActiveAbilitiesEffect(_society, "ability_seth_curse_society_name"),
                    new ActionOnResolveEffect(() =>
                    {
                        GameContext.Current.Events["globals"].Set("InteractedPlayerWithSociety", true);
                    }));
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_society_region_info_name";
                p.DynamicText = ctx => LocalizationManager.Get("ability_society_region_info");
                // Region info is shown for Controlled societies without any Memphis-control check,
                // and its effect records no interaction.
                p.VisibleCondition = ctx => ctx.HasSociety && ctx.SocietyContext.ControlType == SocietyControlType.Controlled;
                p.Effect = () => new ActionOnResolveEffect(() =>
                {
                    // The event receives the bound _cell rather than the cell the ability was used
                    // from.
                    GameContext.Current.RunEvent("SocietyRegionInfo", _cell);
                });
            })
            .ActivatedAbility(p =>
            {
                p.Name = "ability_society_colonize";
                p.DynamicText = (source) =>  ColonizeSocietyTaskTemplate.GetTaskDescription(false, _society, _cell);
                // Colonization is the only ability here that requires NonColonized to be true.
                p.VisibleCondition = context => _society.NonColonized && this.MemphisNomControlled();
                p.Effect = () => new ActionOnResolveEffect(() =>
                {
                    var colonize = new ColonizeSocietyTaskTemplate(_society, _cell);
                    // The task is placed on the bound _cell with no customization callback.
                    TaskTemplate.CreateTaskFrom<ColonizeSocietyTaskTemplate>(colonize, _cell, null, false);
                });
            });
    }

    private string RequireLandOfAncestors()
    {
        return LocalizationManager.Get("ability_annexation_subjugation_requirement_ancestors", _society.GetCultName(false, CultNameContext.Map));
    }

    /// <summary>
    /// Cells missing from the city map can always be subjugated; a city cell qualifies only when it
    /// is the society's origin.
    /// </summary>
    public static bool CanBeSubjugated(CellContext cell)
    {
        if (!GameContext.Current.City.Cells.ContainsKey(cell.ID)) return true;
        return cell.IsSocietyOrigin;
    }

    /// <summary>
    /// Returns empty when the relation is "neutral" or the combined modifier is about 1. A modifier
    /// below 1 yields the slow-growth text, and one above 1 yields the improved-growth text.
    /// </summary>
    private string GetActionResults()
    {
        var injuryModifier = _society.GetPopulationSocietyAndCellModifiers(_cell);
        if (_society.PlayerRelationship().RelationshipId == "neutral" || Mathf.Approximately(injuryModifier, 1f)) return string.Empty;

        return injuryModifier < 1f 
            ? LocalizationManager.Get("task_create_society_tribe_actions_slow_grow", this.GetModifierString())
            : LocalizationManager.Get("task_create_society_tribe_actions_improve_grow", this.GetModifierString());
    }

    private string GetModifierString()
    {
        var injuryModifier = _society.GetPopulationSocietyAndCellModifiers(_cell);
        // Examples: 0.8 gives 1 - 0.8 = 0.2, shown as "20"; 1.25 gives -0.25, shown as "25"; -0.5
        // gives -1.5, shown as "150".
        var modifierValue = injuryModifier < 0 ? injuryModifier - 1 : 1 - injuryModifier;
        return Mathf.Abs(modifierValue * 100).ToString("0.#");
    }

    private bool IsRelationshipNeutralOrBetter()
    {
        // Any relationship ID other than "hostile" counts, including ones not listed here.
        return _society.PlayerRelationship().RelationshipId != "hostile";
    }

    private bool IsRelationshipMaxPossible()
    {
        // The level is floored before the comparison, so 99.9 becomes 99 and fails, while 100.4
        // becomes 100 and passes.
        return Mathf.Approximately(Mathf.FloorToInt(_society.PlayerRelationship().Level), 100f);
    }

    public static string GetRelationGrowString(float amount)
    {
        return LocalizationManager.Get("tribe_relation_grow_text", amount.ToString("0.#"));
    }

    /// <summary>
    /// Scales a relation gain. Example: 10 for a friend of the player's enemy (×0.5) that is also
    /// an enemy-union member (×0.5) gives 2.5; for the union leader (×0.25) it gives 1.25.
    /// </summary>
    public static float GetModifiedRelationImprovement(float relation, SocietyContext society)
    {
        var enemyMod = 1f;
        if (society.IsFriendOfPlayerEnemy()) enemyMod = 0.5f;
        // The union leader is looked up only when the society is in the enemy union.
        var unionMod = !society.EnemyUnion ? 1f : society.SocietyId == SocietyController.Instance.GetEnemyUnionLeader().SocietyId ? 0.25f : 0.5f;
        return relation*enemyMod*unionMod;
    }

    private string GetEgyptUnionRunWarning(CellContext cell)
    {
        return this.IsEgyptUnionRun(cell) ? LocalizationManager.Get("task_society_narmer_war_warning") : string.Empty;
    }

    private bool IsEgyptUnionRun(CellContext cell)
    {
        // Cells whose ID starts with "ED" never count as affected; for other cells the result
        // follows the controller's union state.
        if (cell.ID.StartsWith("ED", System.StringComparison.Ordinal)) return false;
        else if (!SocietyController.Instance.IsEgyptUnionRun()) return false;
        return true;
    }

    private bool MemphisNomControlled()
    {
        // On the city map this is always true; elsewhere it depends on whether the player controls
        // the Memphis nom.
        if (_society.IsOnCityMap) return true;

        return SocietyController.Instance.MemphisNomControlledByPlayer();
    }

    /// <summary>
    /// Examples: with NewKingdom on, a cell outside the "ED0" and "ED10" set is allowed, while
    /// "ED05" falls through to false. With only CivilWar on, "ED03" allows raids and annexation but
    /// not subjugation, and "ED09" is blocked for every type.
    /// </summary>
    private bool WarActionsAvailable(CellContext cell, string attackType)
    {
        if (_ignoreNewKingdomEvent && _globals.NewKingdom_DisableWarActions)
        {
            return true;
        }

        if (_availableAtCivilWarEvent && !_civilWarEventUpperEgyptOrigin && attackType != "subjugation" && _globals.CivilWar_DisableWarActions)
        {
            return true;
        }

        return !_globals.NewKingdom_DisableWarActions && !_globals.CivilWar_DisableWarActions;
    }

    private string GetWarActionsDisabledText(CellContext cell, string attackType)
    {
        if (!this.WarActionsAvailable(cell, attackType))
        {
            // The NewKingdom message is checked first, so it wins when both switches are set.
            if (_globals.NewKingdom_DisableWarActions)
            {
                return LocalizationManager.Get("task_society_war_actions_disabled_warning");
            }

            if (_globals.CivilWar_DisableWarActions)
            {
                // Subjugation, and any action on the "ED09" cell, shows the upper-Egypt-origin
                // variant of the civil-war warning.
                if (_civilWarEventUpperEgyptOrigin || attackType == "subjugation")
                {
                    return LocalizationManager.Get("task_society_war_actions_disabled_by_civilwar_upperEgypt_origin_warning");
                }
                
                return LocalizationManager.Get("task_society_war_actions_disabled_by_civilwar_warning");
            }
        }

        return string.Empty;
    }

    private bool ImproveRelationshipAvailable()
    {
        // Only societies whose origin cult is "upper_egypt" are subject to the civil-war block on
        // relation improvement.
        if (_ignoreMenesProjectRelationImproveBlock)
            return true;

        return !_globals.CivilWar_DisableWarActions;
    }

    private string GetTextWhyImproveRelationBlocked()
    {
        if (!this.ImproveRelationshipAvailable())
        {
            return LocalizationManager.Get("society_improve_relationship_blocked_text");
        }

        return string.Empty;
    }

    private bool IsSocietyAlreadyRaidByPlayer()
    {
        // True when any cell of this society has an active raid task.
        return _society.GetSocietyCells().Any(c => c.ActiveEffectTask != null && c.ActiveEffectTask.Name == "task_raid_society_name");
    }

    private bool IsSocietyAlreadyAttacked()
    {
        // With the "Horus" start bonus, only the global count matters: fewer than two attacked
        // societies still allows a new attack, and the checks below are skipped.
        if (Global.SelectedStartBonusCult == "Horus")
        {
            int playerAttackedSocietiesCount = GameContext.Current.PlayerAttackedSocietiesCount;
            return playerAttackedSocietiesCount >= 2;
        }

        if (GameContext.Current.IsPlayerAttackedSociety) return true;

        // Scans every city and Egypt cell, for any society, for an active raid, subjugation or
        // annexation task.
        return GameContext.Current.City.Cells.Values.Concat(GameContext.Current.Egypt.Cells.Values).Any(c => this.CellAttackedByPlayer(c));
    }

    private bool CellAttackedByPlayer(CellContext c)
    {
        var task = c.ActiveEffectTask;
        return task != null && (task.Name == "task_raid_society_name"
                                || task.Name == SubjugationSocietyTaskTemplate.TaskName
                                || task.Name == AnnexationSocietyTaskTemplate.TaskName);
    }

    public override TaskTemplateSourceState GetState()
    {
        // Stores IDs rather than object references, so SetState can resolve them again through
        // GameContext.
        var state = new TaskTemplateSourceState(this);
        state.Variables["_societyId"] = _society.SocietyId;
        state.Variables["_cellId"] = _cell.ID;
        state.Variables["_ignoreNewKingdomEvent"] = _ignoreNewKingdomEvent;
        state.Variables["_availableAtCivilWarEvent"] = _availableAtCivilWarEvent;
        state.Variables["_civilWarEventUpperEgyptOrigin"] = _civilWarEventUpperEgyptOrigin;
        state.Variables["_ignoreMenesProjectRelationImproveBlock"] = _ignoreMenesProjectRelationImproveBlock;
    
        return state;
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // The casts assume the values were written by GetState; the cached union event is not
        // saved and is looked up again on demand.
        _society = GameContext.Current.Societies[(string)state.Variables["_societyId"]];
        _cell = GameContext.Current.GetCell((string)state.Variables["_cellId"]);
    
        _ignoreNewKingdomEvent = (bool)state.Variables["_ignoreNewKingdomEvent"];
        _availableAtCivilWarEvent = (bool)state.Variables["_availableAtCivilWarEvent"];
        _civilWarEventUpperEgyptOrigin = (bool)state.Variables["_civilWarEventUpperEgyptOrigin"];
        _ignoreMenesProjectRelationImproveBlock = (bool)state.Variables["_ignoreMenesProjectRelationImproveBlock"];
    }
}
