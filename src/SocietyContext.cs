/*
 * Wraps one Society record as an abstract model for a tribe on either the city map or the Egypt
 * map, and IsOnCityMap chooses which cell set and which formulas apply. Most properties read and
 * write straight through to the record, and many setters call NotifySubscribers so views refresh.
 * Turn is the per-turn entry point: it grows population and army, rebuilds the per-cell population
 * cache, and then rewrites each Egypt cell's create-society task prices through
 * UpdateCellResources. The relationship contexts built in the constructor call back into
 * OnPlayerRelationshipLevelChanged, which refreshes task sources and sends threshold
 * notifications. The rest picks attack targets by weight and distance, sizes attacking armies, and
 * chooses localized names, frescoes, heads and worker animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Utils;
using UnityEngine;

/// <summary>
/// Class contains calculation of all society parameters
/// </summary>
public abstract class SocietyContext : Context
{
    #region Fields
    /// <summary>
    /// Backing record for everything persistent; properties below read and write through it, so
    /// state survives in the Society rather than in this context.
    /// </summary>
    protected readonly Society _society;
    /// <summary>
    /// One context per relationship, filled by the constructor and by AddRelationship;
    /// AddRelationship returns the existing entry for a known target, so each target appears once
    /// when added that way.
    /// </summary>
    protected readonly List<SocietyRelationshipContext> _relationships = new List<SocietyRelationshipContext>();
    /// <summary>
    /// Lazily filled by GetSocietyOriginCell; once a non-null cell is cached it is not looked up
    /// again.
    /// </summary>
    protected CellContext _originCell;

    // It is percent of value that we take from population on city map when we enter egypt
    public const float MinimalDiplomacyLuxuryCost = 0.8f;

    /// <summary>
    /// Second modifier for army calculation
    /// </summary>
    public const float ArmyPerCellModifier = 0.002f;

    /// <summary>
    /// Factor in the army-per-cell formula population / landscape divisor * 0.5; for example a
    /// floodplain cell with population 400 gives 400 / 100 * 0.5 = 2 warriors.
    /// </summary>
    protected const float ArmyIncrementBalance = 0.5f;

    /// <summary>
    /// Cache for the UpperEgypt property; it is only kept once a matching society is found, so the
    /// search repeats while it is null.
    /// </summary>
    private SocietyContext _upperEgypt;

    public bool JoinedByNewChiefdom;

    /// <summary>
    /// Set on every city-map turn by IncrementClearThicketIndex; it is true only on a turn where
    /// the thicket index crosses a whole number.
    /// </summary>
    public bool RemoveThickets;

    // Temp stored values
    [NonSerialized] private int _becomeNeutral;
    /// <summary>
    /// Together with _becomeNeutral and _becomeBest, holds the turn on which each
    /// relationship-threshold notification was last sent, so each one fires at most once per turn;
    /// NonSerialized keeps them out of serialized state.
    /// </summary>
    [NonSerialized] private int _becomeGood;
    [NonSerialized] private int _becomeBest;

    /// <summary>
    /// Holds the last result stored by FindCellForAttack, and is set to null there when the society
    /// owns no cells.
    /// </summary>
    protected CellContext _possibleCellToAttack;

    /// <summary>
    /// Keyed by cell id: the first head drawn for a cell is remembered so later calls for that cell
    /// return the same head.
    /// </summary>
    protected Dictionary<string, string> _workersHeads = new Dictionary<string, string>();
    protected Dictionary<string, string> _warriorsHeads = new Dictionary<string, string>();

    /// <summary>
    /// Cult ids that, in French and in the Attack or MapSocietyInfoIcon name contexts, use the cult
    /// name key with a "_map_context" suffix.
    /// </summary>
    private string[] _frenchNamesExceptions =
    {
        "ed01_chiefdom",
        "ed02_chiefdom",
        "ed03_chiefdom",
        "upper_egypt",
        "upper_egypt_1",
        "upper_egypt_2",
        "middle_egypt_1",
        "middle_egypt_2",
        "middle_egypt_3",
        "lower_egypt_1",
        "lower_egypt_2",
        "sea_people"
    };

    // Prefefined material resources that increased weight of city when attack is generated
    protected static readonly string[] _cellWeightResources = { "food", "production", "luxury" };

    // Distances weights for calculation of attack priority
    // For each distance icon is generated
    protected static readonly float[] _weights = { 1, 0.8f, 0.6f, 0.4f, 0.2f };
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor for building society calculation context
    /// </summary>
    /// <param name="society"></param>
    public SocietyContext(Society society)
    {
        // Stored first because the property setters used below (PopulationLimitIncrement,
        // _activity, ImprovementProgress) all write into this record.
        _society = society;

        bool isLuckyTribe = false;

        // Rolled in [0.035, 0.07] (float Range includes both ends) and written to the record each
        // time a context is built; Turn adds it to the population limit on each city-map turn.
        PopulationLimitIncrement = UnityEngine.Random.Range(0.035f, 0.07f);

        if (isLuckyTribe)
        {
            PopulationLimitIncrement += 1;
        }

        // Bounds for the ImprovementProgress roll further down.
        float minImprovementProgress = 0.18f;
        float maxImprovementProgress = 0.36f;

        // The society whose id is "player" is flagged as the player's own.
        if (society.Id == "player")
        {
            society.PlayerSociety = true;
        }

        // _activity is a property over Society.ActivityId, so an activity is chosen here only when
        // the record has no activity id yet.
        if (_activity == null)
        {
            // First preference is the first cult speciality, in the cult's own order, that is one
            // of the five basic activity ids.
            var cult = GameContext.Current.SocietyCults[society.CultId];
            if (cult.Speciality != null && cult.Speciality.Length > 0)
            {
                var available = cult.Speciality.FirstOrDefault(s =>
                    s == "fishing" || s == "cattle_breeding" || s == "farming" || s == "gathering" || s == "hunting");
                if (available != null)
                {
                    _activity = GameContext.Current.SocietyActivities[available];
                }
            }

            // Fallback is a random entry of the society's activity list; the integer Range
            // excludes its upper bound, so every index from 0 to Count-1 is possible.
            if (_activity == null && society.Activities.Any())
            {
                _activity = GameContext.Current.SocietyActivities[
                    society.Activities[UnityEngine.Random.Range(0, society.Activities.Count)]];
            }
        }


        // Rolled in [0.18, 0.36]; it drives both ProgressImprovement and
        // IncrementClearThicketIndex on each city-map turn.
        ImprovementProgress = UnityEngine.Random.Range(minImprovementProgress, maxImprovementProgress);

        if (isLuckyTribe)
        {
            ImprovementProgress += 0.5f;
        }

        // Each stored relationship is wrapped with both callbacks, so a change in its level
        // reaches OnPlayerRelationshipLevelChanged.
        foreach (var relationship in society.Relationships)
        {
            _relationships.Add(new SocietyRelationshipContext(relationship, OnPlayerRelationshipChanged,
                OnPlayerRelationshipLevelChanged));
        }
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// A property, not a field: the getter looks the activity up by id on every read, and the
    /// setter stores an empty id for null, which the getter then reads back as null.
    /// </summary>
    protected SocietyActivity _activity
    {
        get { return string.IsNullOrEmpty(_society.ActivityId) ? (null) : (GameContext.Current.SocietyActivities[_society.ActivityId]); }
        set { _society.ActivityId = value != null ? (value.Id) : (string.Empty); }
    }

    public bool PlayerSociety
    {
        get { return _society.PlayerSociety; }
    }

    public Society Society
    {
        get { return _society; }
    }

    public bool Remove
    {
        get { return _society.Remove; }
        set { _society.Remove = value; }
    }

    public int FindConnectedCellsDepth
    {
        get { return _society.FindConnectedCellsDepth; }
        set { _society.FindConnectedCellsDepth = value; }
    }

    public Behavior Behavior { get; protected set; }

    public override Guid ModelID()
    {
        return _society.ModelID;
    }

    /// <summary>
    /// Maps the race to a relationship id; a race not listed logs an error and falls back to the
    /// egyptian entry.
    /// </summary>
    public string RelationsCalsatroId
    {
        get
        {
            switch (RaceId)
            {
                case "egyptians":
                    return "egyptian_and_egyptian_2";
                case "nubian":
                    return "egyptian_and_nubians_2";
                case "asian":
                    return "egyptian_and_asians_2";
                case "libyan":
                    return "egyptian_and_libyan_2";
            }
            Debug.LogError("Failed to find calsatro for race: " + RaceId);
            return "egyptian_and_egyptian_2";
        }
    }

    /// <summary>
    /// Same race mapping as above for raids, with the same logged fallback.
    /// </summary>
    public string GetRaidCalsatroId
    {
        get
        {
            switch (RaceId)
            {
                case "egyptians":
                    return "raid_egyptian";
                case "nubian":
                    return "raid_nubian_2";
                case "asian":
                    return "raid_asian_2";
                case "libyan":
                    return "raid_lybian_2";
            }
            Debug.LogError("Failed to find calsatro for race: " + RaceId);
            return "raid_egyptian";
        }
    }

    /// <summary>
    /// Unlike the two mappings above, this one also has a "seapeople" case.
    /// </summary>
    public string GetSlaveCalsatroId
    {
        get
        {
            switch (RaceId)
            {
                case "egyptians":
                    return "slaves_egyptian";
                case "nubian":
                    return "slaves_nubian";
                case "asian":
                    return "slaves_asian";
                case "libyan":
                    return "slaves_lybian";
                case "seapeople":
                    return "slaves_seapeople";
            }
            Debug.LogError("Failed to find calsatro for race: " + RaceId);
            return "slaves_egyptian";
        }
    }

    /// <summary>
    /// Finds the first society whose OriginCultId is "upper_egypt"; ShowEgyptUnitedCultName depends
    /// on its control type.
    /// </summary>
    private SocietyContext UpperEgypt
    {
        get
        {
            if (_upperEgypt == null)
            {
                _upperEgypt =
                    GameContext.Current.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
            }
            return _upperEgypt;
        }
    }

    /// <summary>
    /// The player always gets the base warrior animation; other societies get a race-suffixed
    /// variant when skeleton data exists for it, for example "work_man_warrior_nubian", and
    /// otherwise an error is logged and the base animation is kept.
    /// </summary>
    public string WarrionAnimationId()
    {
        string warriorAnimation = "work_man_warrior";
        if (!PlayerSociety)
        {
            string variant = $"{warriorAnimation}_{RaceId}";
            if (WorkerAnimationController.GetSkeletonData(variant) != null)
            {
                warriorAnimation = variant;
            }
            else
            {
                Debug.LogError("Missing " + variant);
            }
        }
        return warriorAnimation;
    }

    #region calculation data
    /// <summary>
    /// Increment added to max limit of population
    /// </summary>
    public float PopulationLimitIncrement
    {
        get { return _society.PopulationLimitIncrement; }
        set { _society.PopulationLimitIncrement = value; }
    }
    /// <summary>
    /// City id that societi is created to attack
    /// </summary>
    public List<string> AttackedCells
    {
        get { return _society.AttackedCells; }
        set { _society.AttackedCells = value; }
    }

    /// <summary>
    /// Describes société after successful performance
    /// of Sesh Seshat Annexation of Thinis event
    /// </summary>
    public bool NonColonized
    {
        get { return _society.NonColonized; }
        set { _society.NonColonized = value; }
    }

    /// <summary>
    /// Flag indicates wether this society joined enemy union
    /// </summary>
    public bool EnemyUnion
    {
        get { return _society.EnemyUnion; }
        set { _society.EnemyUnion = value; }
    }

    /// <summary>
    /// Unique name of society
    /// </summary>
    public string SocietyId
    {
        get { return _society.Id; }
    }

    /// <summary>
    /// Unique name of society religion. Current value
    /// </summary>
    public string CultId
    {
        // Replaces the current cult and notifies; OriginCultId keeps the original, which
        // ReturnToOriginCult restores.
        get { return _society.CultId; }
        set
        {
            _society.CultId = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Original value of cult. In case of Expand cult egyptian cult tribes are joined we need back
    /// original cult after Expand cult event.
    /// </summary>
    public string OriginCultId
    {
        get { return _society.OriginCultId; }
    }

    public string RaceId
    {
        get
        {
            // The race comes from the template info keyed by SocietyTemplateId, not from the
            // society record itself.
            return GameContext.Current.SocietiesInfos[_society.SocietyTemplateId].RaceId;
        }
    }

    /// <summary>
    /// Expected values:
    /// fishing — рыболовство
    /// cattle_breeding — скотоводство,
    /// farming — земледелие,
    /// gathering — собирательство,
    /// hunting — охота
    /// </summary>
    public string[] Activities
    {
        // Returns a new array, so changes made to it by callers do not touch the society's list.
        get { return _society.Activities.ToArray(); }
    }

    /// <summary>
    /// Long cult name localization key
    /// </summary>
    public string Name
    {
        // Identical to CultOnlyName.
        get { return CultOnlyName; }
    }

    /// <summary>
    /// Description localization key
    /// </summary>
    public string Description
    {
        get { return LocalizationManager.Get(GameContext.Current.SocietiesInfos[_society.SocietyTemplateId].Description); }
    }

    /// <summary>
    /// Cult name for show in specified cell
    /// </summary>
    public string CultName
    {
        get
        {
            // Cult ids ending in "chiefdom" (for example "ed01_chiefdom") show the bare name; all
            // others are wrapped in the "workers_tribe_cult" format.
            return CultId.EndsWith("chiefdom", StringComparison.Ordinal)
                ? CultOnlyName
                : LocalizationManager.Get("workers_tribe_cult", CultOnlyName);
        }
    }

    public string CultOnlyName
    {
        get
        {
            // While Upper Egypt is controlled, the horus cult shows the united name instead of its
            // own.
            if (ShowEgyptUnitedCultName())
            {
                return LocalizationManager.Get("workers_tribe_cult_egypt_united");
            }

            return LocalizationManager.Get(GameContext.Current.SocietyCults[_society.CultId].Name);
        }
    }

    /// <summary>
    /// Only the Attack and MapSocietyInfoIcon contexts in French get overrides, with the exception
    /// list checked before the united name; every other case falls through to the fullName choice.
    /// </summary>
    public string GetCultName(bool fullName, CultNameContext cultNameContext = CultNameContext.Map)
    {
        if (cultNameContext == CultNameContext.Attack || cultNameContext == CultNameContext.MapSocietyInfoIcon)
        {
            if (LocalizationManager.CurrentLanguage == "fr_fr")
            {
                if (_frenchNamesExceptions.Contains(CultId))
                {
                    return LocalizationManager.Get(
                        $"{GameContext.Current.SocietyCults[_society.CultId].Name}_map_context");
                }

                if (ShowEgyptUnitedCultName())
                {
                    string cultName = LocalizationManager.Get("workers_tribe_cult_egypt_united_map_context");
                    // For the info icon, a united name that starts with the elided prefix has that
                    // prefix removed; Replace removes every occurrence, not only the leading one.
                    if (cultNameContext == CultNameContext.MapSocietyInfoIcon && cultName.StartsWith("d’",
                            StringComparison.OrdinalIgnoreCase))
                    {
                        cultName = cultName.Replace("d’", string.Empty);
                    }
                    return cultName;
                }
            }
        }
        return fullName ? CultName : CultOnlyName;
    }

    private bool ShowEgyptUnitedCultName()
    {
        // True only for the horus cult, while an Upper Egypt society exists and its control type
        // is Controlled.
        return CultId == "horus" && UpperEgypt != null && UpperEgypt.ControlType == SocietyControlType.Controlled;
    }

    /// <summary>
    /// Activity description text
    /// </summary>
    public string ActivityDescription
    {
        get
        {
            string descr = string.Empty;
            // Requires an activity to be set; any activity other than the three named ones,
            // including gathering and hunting, uses the shared hunting and gathering key.
            if (_activity.Id == "cattle_breeding")
            {
                descr = "tribe_cattle_breeding_descr";
            }
            else if (_activity.Id == "farming")
            {
                descr = "tribe_farming_descr";
            }
            else if (_activity.Id == "fishing")
            {
                descr = "tribe_fishing_descr";
            }
            else
            {
                descr = "tribe_hunting_gathering_descr";
            }
            return LocalizationManager.Get(descr);
        }
    }

    /// <summary>
    /// People name
    /// </summary>
    public string ActivityPeopleName
    {
        get
        {
            string name = string.Empty;
            // Same mapping as ActivityDescription, but for the people-name keys.
            if (_activity.Id == "cattle_breeding")
            {
                name = "tribe_cattle_breeding_name";
            }
            else if (_activity.Id == "farming")
            {
                name = "tribe_farming_name";
            }
            else if (_activity.Id == "fishing")
            {
                name = "tribe_fishing_name";
            }
            else
            {
                name = "tribe_hunting_gathering_name";
            }
            return LocalizationManager.Get(name);
        }
    }

    /// <summary>
    /// Value for relation
    /// </summary>
    public string RelationToPlayerName
    {
        get
        {
            // Uses FindRelationship rather than PlayerRelationship, so it needs an existing
            // relationship to the player; the level picks the text color through
            // Global.GetColorByValue.
            SocietyRelationshipContext relationship = FindRelationship("player");
            string color = Global.GetColorByValue(relationship.Level, true);
            string relationshipName = LocalizationManager.Get(GameContext.Current.SocietyRelationships[relationship.RelationshipId].Name);
            return LocalizationManager.Get("explore_independent_tribe_descr_relations", color, relationship.Level, relationshipName);
        }
    }

    public string GetDefenseText(string cellId)
    {
        // The origin cell shows 1.5 times the army: with Army 40 the origin reads 60 and every
        // other cell reads 40.
        float defenseMultiplier = cellId == GetSocietyOriginCell().ID
            ? 1.5f
            : 1;
        return LocalizationManager.Get("tribe_defense_text", Army * defenseMultiplier);
    }

    public bool IsOnCityMap
    {
        get { return _society.CityMap; }
    }

    /// <summary>
    /// Means that can't show report when clicked on cult icon
    /// </summary>
    public bool PlayerControlledSociety
    {
        // True for the horus cult or for any control type other than Independent;
        // GetWeightEgyptCells uses this for its attackOnlyPlayer filter.
        get { return CultId == "horus" || ControlType != SocietyControlType.Independent; }
    }

    public bool CanImproveCell
    {
        // Gate for ProgressImprovement: improvements advance only on the city map and only when an
        // activity is set.
        get { return IsOnCityMap && _activity != null; }
    }

    /// <summary>
    /// Written by ProgressImprovement when the improvement index steps to the next whole number.
    /// </summary>
    public string CurrentImprovementId { get; set; }

    public string ActivityId
    {
        get
        {
            // Never returns null; a missing id comes back as an empty string.
            return _society.ActivityId == null ? (string.Empty) : (_society.ActivityId);
        }
    }

    /// <summary>
    /// Animation of workers by activity type.
    /// </summary>
    /// <param name="ctx"></param>
    /// <returns></returns>
    public string WorkerAnimationId(CellContext ctx, bool onlyEgyptianRace = false)
    {
        // Cells running an annexation or subjugation task always show the warrior animation and
        // skip all the rules below.
        if (ctx.HasTask(AnnexationSocietyTaskTemplate.TaskName) || ctx.HasTask(SubjugationSocietyTaskTemplate.TaskName))
        {
            return WarrionAnimationId();
        }

        // Default from the activity; with no activity the warrior animation is used. The rules
        // below run in order, and later ones override earlier ones.
        string workerAnimation = _activity == null
            ? "work_man_warrior"
            : _activity.WorkerAnimationId;

        string activity = _activity == null ? string.Empty : _activity.Id;

        if (activity == "gathering")
            workerAnimation = "work_man_gathering";

        // Fishing tribes away from clean water hunt instead.
        if (activity == "fishing" && ctx.CellLandType.ID != "e_purewater")
            workerAnimation = "work_man_hunting";

        // Farming and cattle breeding switch away from their own animation except on thicket
        // cells.
        if (activity == "farming" && ctx.CellLandType.ID != "e_thicket")
            workerAnimation = "work_man_pulling";

        if (activity == "cattle_breeding" && ctx.CellLandType.ID != "e_thicket")
            workerAnimation = "work_man_breeding";

        // Water land or a river landscape forces fishing for any activity, overriding everything
        // chosen above.
        if (ctx.CellLandType.ID == "e_purewater" || ctx.CellLandscape.ID == "h_river")
            workerAnimation = "work_man_fishing";

        // A pulling animation on a thicket cell can only come from the activity's own default,
        // since the farming rule above skips thickets; it becomes gathering.
        if (ctx.CellLandType.ID == "e_thicket" && workerAnimation == "work_man_pulling")
            workerAnimation = "work_man_gathering";

        // Wadi land forces hunting last; for example farming on a wadi cell goes pulling, then
        // stays pulling, then ends as hunting.
        if (ctx.CellLandType.ID == "e_wadi")
            workerAnimation = "work_man_hunting";

        // Nubian and asian races replace the activity animation with the warrior one unless the
        // caller asks for Egyptian visuals only.
        if (!onlyEgyptianRace)
        {
            // Nubian and asian races use the warrior animation
            if (RaceId == "nubian" || RaceId == "asian")
            {
                workerAnimation = "work_man_warrior";
            }
        }

        if (!onlyEgyptianRace && !PlayerSociety)
        {
            // Race specific animation
            if (RaceId != "egyptians")
            {
                // Race suffix, for example "work_man_warrior_asian"; if no skeleton data exists,
                // an error is logged and the unsuffixed name is returned.
                string variant = $"{workerAnimation}_{RaceId}";
                if (WorkerAnimationController.GetSkeletonData(variant) != null)
                {
                    workerAnimation = variant;
                }
                else
                {
                    Debug.LogError("Missing " + variant);
                }
            }
        }

        return workerAnimation;
    }

    /// <summary>
    /// Heads are drawn once per cell and cached. Warrior requests use warrior heads only when the
    /// race has some; otherwise they share the worker cache and worker heads. Returns null when the
    /// race has no heads of the needed kind.
    /// </summary>
    public string GetRandomHeadId(string cellId, bool forWarrior = false)
    {
        var race = GameContext.Current.Races[RaceId];
        if (forWarrior && race.WarriorHeads.Length > 0 && _warriorsHeads.ContainsKey(cellId))
        {
            return _warriorsHeads[cellId];
        }

        if ((!forWarrior || race.WarriorHeads.Length == 0) && _workersHeads.ContainsKey(cellId))
        {
            return _workersHeads[cellId];
        }

        if (forWarrior && race.WarriorHeads.Length > 0)
        {
            string value = race.WarriorHeads[UnityEngine.Random.Range(0, race.WarriorHeads.Length)];
            // Add cannot collide here because the cache was checked for this cell above.
            _warriorsHeads.Add(cellId, value);
            return value;
        }

        if (race.Heads.Length > 0)
        {
            string value = race.Heads[UnityEngine.Random.Range(0, race.Heads.Length)];
            _workersHeads.Add(cellId, value);
            return value;
        }

        return null;
    }

    /// <summary>
    /// Icon id for show on map
    /// </summary>
    public string CultIconId
    {
        get
        {
            // Non-colonized societies show a fixed icon whatever their cult.
            if (NonColonized)
            {
                return "icon_savages";
            }

            return GameController.CurrentGameContext().SocietyCults[_society.CultId].IconId;
        }
    }

    public int PopulationLimit
    {
        // The stored limit is a float that grows by PopulationLimitIncrement each city-map turn;
        // readers see it floored.
        get { return Mathf.FloorToInt(_society.PopulationLimit); }
    }

    public int Population
    {
        get { return _society.Population; }
        set
        {
            _society.Population = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Increment for all societies calculated by diffent rules
    /// </summary>
    public float PopulationIncrement
    {
        get
        {
            // The city map uses the limit-ratio formula; the Egypt map sums the per-cell deltas,
            // recomputed on every read.
            return IsOnCityMap ? GetCityPopulationIncrement() : GetEgyptPopulationIncrement();
        }
    }

    public bool DiplomacyBlocked
    {
        get { return _society.DiplomacyBlocked; }
        set
        {
            _society.DiplomacyBlocked = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Extra modifier of population for calculation in percent!!!
    /// Like Cat eyes = 10
    /// Lion fing = -15
    /// </summary>
    public float PopulationModifier
    {
        // GetImproveRegionPopulationBonus returns 0, so this equals the stored modifier.
        get { return _society.PopulationModifier + GetImproveRegionPopulationBonus(); }
    }

    // in percent!!!
    public float GetPopulationSocietyAndCellModifiers(CellContext cell)
    {
        // The result is the product of the society and cell modifiers, forced negative when either
        // one is negative: 1.2 and 1.1 give 1.32, 1.2 and -0.5 give -0.6, and -1.2 and -0.5 also
        // give -0.6 rather than 0.6.
        float socilModifier = PopulationModifier;
        float cellModifier = socilModifier * cell.PopulationModifier;
        if (socilModifier < 0 || cell.PopulationModifier < 0)
        {
            return Mathf.Abs(cellModifier) * -1;
        }
        return cellModifier;
    }

    public int PopulationStringPerCell(string cellId)
    {
        // A zero entry counts as missing, so a cell whose cached population is zero is
        // recalculated on every read.
        if (!_populationPerCell.ContainsKey(cellId) || _populationPerCell[cellId] == 0)
        {
            RecalculatePopulationPerCell(cellId);
            if (!_populationPerCell.ContainsKey(cellId))
            {
                Debug.LogWarning("Unable to find population at cell: " + cellId);
                // Logs a warning and falls back to 1 when the cell still has no cached entry.
                return 1;
            }
        }
        int value = _populationPerCell[cellId];
        return value;
    }

    public object TotalPopulationString
    {
        get
        {
            // On the Egypt map with an increment below 100 the population is returned as a string;
            // otherwise it is the boxed int. Either way callers receive an object.
            bool showTextValue = !IsOnCityMap && PopulationIncrement < 100;
            return showTextValue ? Population.ToString() : (object)Population;
        }
    }

    public string PopulationIncrementString
    {
        get
        {
            float data = PopulationIncrement;

            // The Egypt map below 100 shows the floored increment with an empty format; otherwise
            // the value is floored and then raised to at least 0.1 with the "0.#" format, so a
            // city increment of -2 or 0 shows as 0.1.
            bool showTextValue = !IsOnCityMap && data < 100;
            var format = showTextValue ? (string.Empty) : ("0.#");
            float populationIncrement = showTextValue ? Mathf.FloorToInt(data) : Mathf.Max(0.1f, Mathf.FloorToInt(data));
            return Global.GetSignedValueString(populationIncrement, format);
        }
    }

    public bool ArmyIncrementLocked
    {
        get { return _society.ArmyIncrementLocked; }
        set { _society.ArmyIncrementLocked = value; }
    }

    public int ArmyLimit
    {
        // The city map allows 12 warriors per person; the Egypt map uses integer division, so
        // population 25 gives 300 on the city map but 2 on the Egypt map.
        get { return IsOnCityMap ? 12 * Population : Population / 10; }
    }

    public float ArmyIncrementAtCityMap
    {
        get
        {
            // The increment is at least 1 warrior (2 after a battle), otherwise 10% of the gap to
            // the limit, scaled by the stored modifier without the region bonus: limit 120, army
            // 60 and modifier 1 give max(6, 1) = 6.
            float missingWarriors = WasInBattle ? 2f : 1f;
            return Mathf.Max(0.1f * (ArmyLimit - Army), missingWarriors) * _society.PopulationModifier;
        }
    }

    public int ArmyIncrementText
    {
        // Absolute difference between the current army and the next-turn projection from
        // CountArmyWithIncrement.
        get { return Mathf.Abs(Army - CountArmyWithIncrement()); }
    }

    public bool WasInBattle
    {
        get { return _society.WasInBattle; }
        set { _society.WasInBattle = value; }
    }

    public int Army
    {
        get { return _society.Army; }
        set
        {
            // Negative values are clamped to 0 before subscribers are notified.
            _society.Army = value < 0 ? 0 : value;
            NotifySubscribers();
        }
    }

    public string ArmyText
    {
        get { return LocalizationManager.Get("society_army_amount", _society.Army); }
    }

    public int GetAttackArmyCount(bool playerAttacker, string attackReason, CellContext attackedCell)
    {
        // The Upper Egypt cult has its own sizing; the id comparison ignores case.
        if (_society.CultId.Equals("upper_egypt", StringComparison.OrdinalIgnoreCase))
            return GetAttackArmyCount_UpperEgypt(playerAttacker, attackReason, attackedCell);

        int army = GetArmyForAttackCount();
        // Otherwise the base army is scaled by the default modifiers and rounded: army 100 in a
        // player raid on a non-origin cell, with no Seth debuff and a Libyan modifier of 1, gives
        // 0.75 * 100 = 75.
        return Mathf.RoundToInt(army * GetDefaultArmyModifiers(playerAttacker, attackReason, attackedCell));
    }

    protected virtual int GetArmyForAttackCount()
    {
        // Members of the enemy union attack with the whole union's army rather than their own.
        return EnemyUnion ? SocietyController.Instance.GetTotalEnemyUnionArmy() : Army;
    }

    protected float GetDefaultArmyModifiers(bool playerAttacker, string attackReason, CellContext attackedCell)
    {
        // A ruinous raid gets exactly the same modifiers as a plain raid.
        if (attackReason == "ruinousRaid")
        {
            attackReason = "raid";
        }

        // The Globals event supplies the Seth-scared cells and the Libyan army modifier, and both
        // scale every branch below.
        Events.Globals globalsEvent = GameContext.Current.Events["Globals"] as Events.Globals;
        float scareEnemyWithSethDebuf = globalsEvent.ScaredBySethCells.Contains(attackedCell.ID)
            ? (1f - ScareEnemyWithSethTaskTemplate.EnemyArmyDebuf)
            : 1f;
        // These reasons skip the origin-cell bonus when the player is the attacker.
        bool extraAttackReason = attackReason == "suppressionOfTheUprising" ||
                                 attackReason == "chiefdomFormation" ||
                                 attackReason == "seaPeopleRaid" ||
                                 attackReason == "BattleWithAliens";
        float libyanArmyEventModifier = globalsEvent.LibyanArmyModifier;

        if (playerAttacker)
        {
            // Player attacks: a raid takes 0.75, and a city cell that is this society's origin
            // takes 1.5, so a player raid on the origin city cell gives 0.75 * 1.5 = 1.125 before
            // the Seth and Libyan factors.
            float attackReasonModifier = (attackReason == "raid") ? 0.75f : 1f;
            float attackedCellModifier = extraAttackReason ? 1f : attackedCell.CityCell
                ? ((attackedCell.ID == GetSocietyOriginCell().ID) ? 1.5f : 1f)
                : 1f;
            return attackReasonModifier * attackedCellModifier * scareEnemyWithSethDebuf * libyanArmyEventModifier;
        }

        // Society attacks: exile halves the army, raid or annexation takes 0.75, and a non-city
        // target uses the total fortress bonus; an annexation on a non-city cell with bonus 1.2
        // gives 0.75 * 1.2 = 0.9.
        float exileArmyModifier = attackReason == "exile" ? 0.5f : 1f;
        float attackReasonModifier2 = (attackReason == "raid" || attackReason == "annexation") ? 0.75f : 1f;
        float cellModifier = attackedCell.CityCell ? 1f : CombatController.GetTotalFortressBonus();
        return attackReasonModifier2 * scareEnemyWithSethDebuf * exileArmyModifier * cellModifier *
               libyanArmyEventModifier;
    }


    /// <summary>
    /// Возвращает коэффициент воинов (balance_mechanics - Factor 2)
    /// </summary>
    /// <param name="attackedCell">Город - мишень</param>
    /// <returns>Коэффициент модификации воинов</returns>
    public static float GetSupplyComplexityArmyModifier(CellContext attackedCell)
    {
        // The "ED03" cell is exempt and always returns 1.
        if (attackedCell.ID == "ED03")
            return 1.0f;

        // The decentralization buff is a percent that shrinks the reduction: a buff of 20 gives
        // percent 0.8, and threat level 3 then returns 1 - 0.8 * 0.8 = 0.36. Threat levels outside
        // 0 to 5 return 1.
        float percent = 1 - 0.01f * GameContext.Current.GetArmyBuffFromDecentralization();
        switch (attackedCell.ThreatLevel)
        {
            case 0:
                return 1f;
            case 1:
                return 1f - 0.6f * percent;
            case 2:
                return 1f - 0.7f * percent;
            case 3:
                return 1f - 0.8f * percent;
            case 4:
                return 1f - 0.9f * percent;
            case 5:
                return 1f - 0.95f * percent;
        }
        return 1f;
    }

    public void AddPopulationModifier(float modifier)
    {
        // Takes a percent and stores a fraction: passing 10 adds 0.1 to the stored modifier.
        _society.PopulationModifier += modifier * 0.01f;
    }

    public SocietyControlType ControlType
    {
        get { return _society.ControlType; }
        set
        {
            // Leaving Independent for any other type first removes this society's idle workers.
            if (_society.ControlType == SocietyControlType.Independent && value != SocietyControlType.Independent)
            {
                // wants to join Egypt - remove all not busy workers assigned to this society
                RemoveAllNotBusyWorkers();
            }

            _society.ControlType = value;
            // Runs after the new type is stored, because the source type of each cell is derived
            // from the current control.
            NotifySocietyTasks();

            // tribe wants to join Egypt now
            if (value != SocietyControlType.Independent)
            {
                // The count includes this society, which has already been updated; more than 10
                // non-independent societies unlocks an achievement.
                int dominateAmount = GameContext.Current.Societies.Values.Count(s =>
                    s.ControlType != SocietyControlType.Independent);
                if (dominateAmount > 10)
                {
                    SteamWrapper.SetAchievement("STNDRT_DOMINATE");
                }
            }
        }
    }

    public string ControlTypeName
    {
        get
        {
            string descr = string.Empty;
            switch (_society.ControlType)
            {
                case SocietyControlType.Independent:
                    descr = "tribe_independence_independent_name";
                    break;
                case SocietyControlType.Dependent:
                    descr = "tribe_independence_dependent_name";
                    break;
                case SocietyControlType.Controlled:
                    descr = "tribe_independence_controlled_name";
                    break;
            }
            return LocalizationManager.Get(descr);
        }
    }

    public string BackgroundId
    {
        get
        {
            // Non-colonized societies use a fixed background; otherwise the player relationship
            // supplies separate backgrounds for independent and for other control types.
            if (NonColonized)
            {
                return "work_orange";
            }
            var relationship = PlayerRelationship();
            return relationship == null
                ? "work_yellow"
                : _society.ControlType == SocietyControlType.Independent
                    ? relationship.IndependentBackgroundId
                    : relationship.DependentBackgroundId;
        }
    }

    public string EffectBackgroundId
    {
        get
        {
            // Same choice as BackgroundId for the effect background, without the non-colonized
            // case.
            var relationship = PlayerRelationship();
            return relationship == null
                ? "menu_gray"
                : _society.ControlType == SocietyControlType.Independent
                    ? relationship.IndependentEffectBackgroundId
                    : relationship.DependentEffectBackgroundId;
        }
    }

    public string FrescoId
    {
        get
        {
            if (RaceId == "egyptians")
            {
                return "village_egyptian";
            }
            else if (RaceId == "libyan")
            {
                // Libyan villages on highlands or wadi landscapes use the desert fresco before any
                // activity check; the activity checks after it need an activity to be set.
                if (GetSocietyOriginCell().CellLandscape.ID == "h_highlands" || GetSocietyOriginCell().CellLandscape.ID == "h_wadi")
                {
                    return "village_libyan_desert";
                }

                if (_activity.Id == "cattle_breeding")
                {
                    return "village_libyan";
                }

                if (_activity.Id == "farming")
                {
                    return "village_libyan_farmers";
                }

                if (_activity.Id == "fishing")
                {
                    return "village_libyan_fishers";
                }
                return "village_libyan_primitives";
            }
            else if (RaceId == "asian")
            {
                // Asian and nubian villages check only for the desert landscape before any
                // activity rule; any race not listed falls back to the egyptian village.
                if (GetSocietyOriginCell().CellLandscape.ID == "landscape_desert")
                {
                    return "village_asian_desert";
                }
                return "village_asian";
            }
            else if (RaceId == "nubian")
            {
                if (GetSocietyOriginCell().CellLandscape.ID == "landscape_desert")
                {
                    return "village_nubian_desert";
                }

                if (_activity.Id == "cattle_breeding")
                {
                    return "village_nubian_breeders";
                }
                return "village_nubian";
            }
            return "village_egyptian";
        }
    }

    public CombatFeature[] StoredCombatFeatures { get; set; }
    #endregion
    #endregion Properties

    #region Relation Methods
    /// <summary>
    /// Rolled once in the constructor and stored in the record; it sets the speed of improvement
    /// and thicket progress.
    /// </summary>
    protected float ImprovementProgress
    {
        get { return _society.ImprovementProgress; }
        set { _society.ImprovementProgress = value; }
    }

    /// <summary>
    /// If a relationship to the same target already exists it is returned unchanged and the passed
    /// data is ignored.
    /// </summary>
    public SocietyRelationshipContext AddRelationship(SocietyRelationship relationship)
    {
        var result = FindRelationship(relationship.TargetSocietyId);
        if (result != null)
        {
            return result;
        }

        var relationshipContext = new SocietyRelationshipContext(relationship, OnPlayerRelationshipChanged,
            OnPlayerRelationshipLevelChanged);
        _relationships.Add(relationshipContext);
        return relationshipContext;
    }

    public SocietyRelationshipContext FindRelationship(string targetSocietyId)
    {
        // Ordinal, case-sensitive match; returns the first hit or null.
        return _relationships.FirstOrDefault(x => x.TargetSocietyId.Equals(targetSocietyId, StringComparison.Ordinal));
    }
    #endregion Relation Methods

    /// <summary>
    /// Cache for PlayerRelationship, filled on first use.
    /// </summary>
    protected SocietyRelationshipContext _playerRelationship;
    public SocietyRelationshipContext PlayerRelationship()
    {
        if (_playerRelationship == null)
        {
            _playerRelationship = FindRelationship("player");
        }

        // If no player relationship exists, an error is logged and one is created with a random
        // value in [1, 80], so this method does not return null.
        if (_playerRelationship == null)
        {
            Debug.LogError("Failed to find relations for " + CultName);
            _playerRelationship = AddRelationship(new SocietyRelationship
            {
                TargetSocietyId = "player",
                Value = UnityEngine.Random.Range(1f, 80f)
            });
        }
        return _playerRelationship;
    }

    /// <summary>
    /// The code only checks how each other known society relates to the player, returning true on
    /// the first one that is hostile; how this society rates that society is not checked. Every
    /// target id must exist in GameContext.Current.Societies.
    /// </summary>
    public bool IsFriendOfPlayerEnemy()
    {
        var otherSocialtyRels = _relationships
            .Where(x => x.TargetSocietyId != "player").ToArray();
        foreach (var rel2 in otherSocialtyRels)
        {
            var compareSociety = GameContext.Current.Societies[rel2.TargetSocietyId];
            var compareValue = compareSociety.PlayerRelationship().RelationshipId;
            if (compareValue == "hostile")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Re-derives the source type of each society cell from the current control and relationship,
    /// switches resources and matching tasks to it, and re-notifies the tasks; it then re-notifies
    /// every task on the cells this society is attacking.
    /// </summary>
    public void NotifySocietyTasks()
    {
        var cells = GetSocietyCells();
        for (int i = 0; i < cells.Count; i++)
        {
            CellContext cell = cells[i];
            string sourceType = SocietyController.GetSourceTypeByControl(this, cell);
            
            foreach (var r in cell.CellResources)
            {
                r.Value.SwitchSourceId(sourceType);
            }

            foreach (var t in cell.AssignedTasks)
            {
                // Only the create and trade society tasks, strategic resources and improvements
                // change source; other tasks are left as they are.
                if (!_sourceTypeUpdateNeedTask.Contains(t.Name) && !t.IsStrategicResource && !t.IsImprovement)
                {
                    continue;
                }

                t.SwitchSourceId(sourceType);
            }
            SocietyController.Instance.NotifyTask(cell.ActiveEffectTask);

            // update prices for attacked cell
            var task = cell.FindTask(CellUnderSocietyAttack.TaskName);
            if (task != null)
            {
                SocietyController.Instance.NotifyTask(task);
            }

            // Recomputed after the source switches so that productivity reflects the new source
            // type.
            cell.UpdateProductivity();
        }

        // attacked cells
        var cellIds = AttackedCells.ToArray();
        // Walks a snapshot and skips ids no longer in the live list, so the loop keeps working if
        // the list changes while tasks are notified.
        for (int j = cellIds.Length - 1; j >= 0; j--)
        {
            if (!AttackedCells.Contains(cellIds[j]))
            {
                continue;
            }
            var cell = GameContext.Current.GetCell(cellIds[j]);

            // The task list is copied and each task re-checked with HasTask for the same reason.
            var tasks = new List<CellTaskContext>(cell.AssignedTasks);
            foreach (var task in tasks)
            {
                if (!cell.HasTask(task.Name))
                {
                    continue;
                }
                SocietyController.Instance.NotifyTask(task);
            }

            cell.NotifySubscribers();
        }
    }

    public List<string> BlockedRegions
    {
        get { return _society.BlockedRegions; }
        set { _society.BlockedRegions = value; }
    }

    protected void OnPlayerRelationshipChanged()
    {
        if (IsOnCityMap)
        {
            // for cityMap local society deals only with local GameContext
            return;
        }
    }

    protected void OnPlayerRelationshipLevelChanged(float previousLevel, float newValue)
    {
        // Task sources are refreshed on every level change, including for non-colonized societies,
        // before the early return below.
        NotifySocietyTasks();

        if (NonColonized)
        {
            // don't try make player friend with tribes noncolonized by delegation
            return;
        }

        // show notification only ones per turn
        bool notified = false;
        // The thresholds 34, 66 and 100 fire only when crossed upward, with Approximately counting
        // a value close to the threshold as reached. The notified flag allows one message per
        // call: going from 30 to 70 sends only the neutral message.
        if (previousLevel < 34f && (newValue > 34f || Mathf.Approximately(newValue, 34f)))
        {
            if (_becomeNeutral != GameContext.Current.Turn)
            {
                _becomeNeutral = GameContext.Current.Turn;
                SendRelationshipChangedNotification("notification_triber_relation_changed_neutral", CultName, "menu_orange");
                notified = true;
            }
        }

        if (!notified && previousLevel < 66f && (newValue > 66f || Mathf.Approximately(newValue, 66f)))
        {
            if (_becomeGood != GameContext.Current.Turn)
            {
                _becomeGood = GameContext.Current.Turn;
                SendRelationshipChangedNotification("notification_triber_relation_changed_good", CultName, "menu_green");
                notified = true;
            }
        }

        // The best message is sent once per turn; its wording depends on whether the chiefdom tech
        // is explored and the society is still independent, and the turn is recorded in either
        // case.
        if (!notified && previousLevel < 100f && (newValue >= 100f || Mathf.Approximately(newValue, 100f)))
        {
            if (_becomeBest != GameContext.Current.Turn)
            {
                // Display another message if tribes can't be joined yet (tech_chiefdoms not discovered)
                if (GameContext.Current.Techs["tech_chiefdoms"].Explored && ControlType == SocietyControlType.Independent)
                {
                    SendRelationshipChangedNotification("notification_triber_relation_changed_best", CultName, "menu_green");
                }
                else
                {
                    SendRelationshipChangedNotification("notification_triber_relation_changed_best_no_join", CultOnlyName, "menu_green");
                }

                _becomeBest = GameContext.Current.Turn;
            }
        }

        // The cattle cult reaching exactly 100 while at least one of its cells is explored unlocks
        // an achievement.
        if (CultId == "cattle" && Mathf.Approximately(newValue, 100f) &&
            HasExploredCells())
        {
            SteamWrapper.SetAchievement("STNDRT_WRITING_BULL");
        }

        // A friendly member leaves the enemy union; a friendly leader breaks it
        if (EnemyUnion)
        {
            // The union check uses the same good threshold of 66; whether the leader or a member
            // is affected is decided by comparing society ids.
            if (newValue > 66f || Mathf.Approximately(newValue, 66f))
            {
                if (SocietyId == SocietyController.Instance.GetEnemyUnionLeader().SocietyId)
                {
                    SocietyController.Instance.BreakEnemyUnion(SocietyController.BreakUnionReason.LeaderBecomeFriendly);
                }
                else
                {
                    SocietyController.Instance.RemoveSocietyFromUnion(this);
                }
            }
        }
    }

    protected void SendRelationshipChangedNotification(string key, string cultName, string backgroundId = "menu_green")
    {
        CellContext cell = GetSocietyOriginCell();
        // Targets the origin cell when it is explored; otherwise the first explored cell with an
        // improve-relation task, then any explored society cell, and finally the origin again. The
        // notification is dropped unless the chosen cell is explored.
        var searchCell = cell.IsExplored
            ? cell
            : GetSocietyCellWithTask(ImproveRelationWithSocietyTaskTemplate.TaskName);
        searchCell = searchCell ?? cell;

        if (searchCell == null || !searchCell.IsExplored)
        {
            return;
        }

        string notificationText = LocalizationManager.Get(key, cultName);
        // French only: one fixed phrase in the text is replaced with a shorter one.
        if (LocalizationManager.CurrentLanguage == "fr_fr" && notificationText.Contains("Peuple du peuple de"))
        {
            notificationText = notificationText.Replace("Peuple du peuple de", "Peuple de");
        }

        UserInterfaceProvider.AddNotification(searchCell, CultIconId, backgroundId, string.Empty, notificationText, 1, true);
    }

    protected float GetCityPopulationIncrement()
    {
        // A population of zero is treated as 1 to avoid dividing by zero. With integer division,
        // limit 12 and population 5 give ratio 2, so 2 * modifier; population 7 gives ratio 1,
        // falls to the limit-above-population case, and gives 1 * modifier.
        int population = _society.Population == 0 ? 1 : _society.Population;
        return PopulationLimit / population >= 5
            ? 3f * PopulationModifier
            : PopulationLimit > 2 && PopulationLimit / population >= 2
                ? 2f * PopulationModifier
                : PopulationLimit > population ? 1f * PopulationModifier : 0;
    }

    protected float GetEgyptPopulationIncrement()
    {
        float value = 0;
        // The Egypt increment is the sum of the floored per-cell deltas over this society's Egypt
        // cells.
        var cells = GameContext.Current.Egypt.Cells.Values.Where(c => c.SocietyId == SocietyId).ToList();
        foreach (var cell in cells)
        {
            value += GetTotalPopulationDelta(cell);
        }
        return value;
    }

    /// <summary>
    /// Projects next turn's army without changing anything; Turn applies the same rules, and
    /// ArmyIncrementText shows the difference.
    /// </summary>
    protected int CountArmyWithIncrement()
    {
        if (IsOnCityMap)
        {
            return Mathf.Min(Mathf.FloorToInt(Army + ArmyIncrementAtCityMap), ArmyLimit);
        }

        // For 15 turns after a loss, each turn adds back 10% of the warriors lost, still capped by
        // ArmyLimit.
        if (IsAfterBattle())
        {
            return Mathf.Min(Mathf.FloorToInt(Army + _society.AfterBattleArmyIncrement), ArmyLimit);
        }

        var cells = GameContext.Current.Egypt.Cells.Values.Where(c => c.SocietyId == SocietyId).ToList();
        float value = 0;
        foreach (var cell in cells)
        {
            var population = GetTotalPopulationDelta(cell);
            var percentModifier = GetMaxArmyModifierByLandscapeType(cell.CellLandscape.ID);
            // Each cell contributes its next-turn population over the landscape divisor times 0.5:
            // a forest cell at 300 with delta 20 gives 320 / 50 * 0.5 = 3.2, and the total is
            // floored only once at the end.
            value += (cell.Population + population) / percentModifier * ArmyIncrementBalance;
        }
        return Mathf.Min(Mathf.FloorToInt(value), ArmyLimit);
    }

    /// <summary>
    /// Divisor of population per warrior: a larger value means fewer warriors per person, and any
    /// landscape not listed uses 2.5.
    /// </summary>
    private float GetMaxArmyModifierByLandscapeType(string cellLandscape)
    {
        switch (cellLandscape)
        {
            case "h_floodplain":
                return 100f;
            case "landscape_forest":
                return 50f;
            case "landscape_mountains":
            case "landscape_savannah":
                return 30f;
            case "landscape_oasis":
                return 20f;
            case "landscape_desert":
                return 5f;
            default:
                return 2.5f;
        }
    }

    protected int GetTotalPopulationDelta(CellContext cell)
    {
        float regionIncrement = Global.GetRegionPopulationIncrement(cell.ID);
        // Adds the region increment plus its absolute value times (modifier - 1), then floors.
        // Increment 10 with modifier 1.2 gives 12; with modifier -0.6 it gives 10 + 10 * (-1.6) =
        // -6; increment -5 with modifier 1.2 gives -4.
        return Mathf.FloorToInt(regionIncrement +
                                Mathf.Abs(regionIncrement) *
                                (GetPopulationSocietyAndCellModifiers(cell) - 1f));
    }

    protected Dictionary<string, int> _populationPerCell = new Dictionary<string, int>();
    /// <summary>
    /// Always reads the Egypt cell set. Turn fills this cache with populations after the delta has
    /// been applied, while this method stores current population plus a new delta, which is a
    /// one-turn projection.
    /// </summary>
    public void RecalculatePopulationPerCell(string cellId)
    {
        if (!_populationPerCell.ContainsKey(cellId))
        {
            _populationPerCell.Add(cellId, 0);
        }
        CellContext cell = GameContext.Current.Egypt.Cells[cellId];
        var percentModifier = GetTotalPopulationDelta(cell);
        _populationPerCell[cellId] = cell.Population + percentModifier;
    }

    /// <summary>
    /// Calculates population and army increments.
    /// </summary>
    public void Turn()
    {
        // City map: the mummy mode stops growth of both the limit and the population, but the army
        // still grows unless locked, and there is a 20% chance a simple task is cancelled.
        if (IsOnCityMap)
        {
            if (!Global.GameParamSelected("mode_mummy"))
            {
                // Прибавка города плюс прибавка населения города
                _society.PopulationLimit += PopulationLimitIncrement;
                // Computed after the limit has risen this turn, then rounded before it is added.
                float increment = GetCityPopulationIncrement();
                Population += Mathf.RoundToInt(increment);
            }

            if (!ArmyIncrementLocked)
            {
                Army = CountArmyWithIncrement();
            }
            CancelSimpleTask();
        }
        else
        {
            // Egypt map: each owned cell's population grows by its delta, and the cache is cleared
            // and rebuilt from the new values while the army is summed from them.
            var cells = GameContext.Current.Egypt.Cells.Values.Where(c => c.SocietyId == SocietyId).ToList();
            int population = 0;
            float army = 0;
            _populationPerCell.Clear();
            foreach (var cell in cells)
            {
                var populationDelta = GetTotalPopulationDelta(cell);
                cell.Population += populationDelta;
                population += cell.Population;
                _populationPerCell.Add(cell.ID, cell.Population);
                army += GetArmyPerCell(cell);
            }
            // Assigned once from the total, so subscribers are notified once rather than once per
            // cell.
            Population = population;

            if (!ArmyIncrementLocked)
            {
                if (IsAfterBattle())
                {
                    Army = Mathf.Min(Mathf.FloorToInt(Army + _society.AfterBattleArmyIncrement), ArmyLimit);
                }
                else
                {
                    Army = Mathf.Min(Mathf.FloorToInt(army), ArmyLimit);
                }
            }
            // Resources are updated only after the population cache is complete, because
            // UpdateCellResources reads it.
            foreach (var cell in cells)
            {
                UpdateCellResources(cell);
            }
        }

        // Improvements advance only on the city map, after population and army have been updated.
        if (IsOnCityMap)
        {
            ProgressImprovement();
        }
    }

    /// <summary>
    /// Вызывается при отработке событий боя. (нужна чтобы застолбить победителя)
    /// </summary>
    /// <param name="armyBeforeBattle"></param>
    public void OnBattleCompleted(int armyBeforeBattle)
    {
        // Only a loss is recorded: a drop from 200 to 150 stores this turn and a recovery of 5
        // warriors per turn. WasInBattle is not set here, yet IsAfterBattle also requires it.
        var armyLoss = armyBeforeBattle - Army;
        if (armyLoss <= 0) return;
        _society.WasInBattleTurn = GameContext.Current.Turn;
        _society.AfterBattleArmyIncrement = armyLoss * 0.1f;
    }

    /// <summary>
    /// Проверяет сколько нужно ходов прошло от события победы в бою
    /// </summary>
    /// <returns></returns>
    private bool IsAfterBattle()
    {
        // True from the battle turn through the 14 turns after it, and only while WasInBattle is
        // set.
        return WasInBattle && _society.WasInBattleTurn + 15 > GameContext.Current.Turn;
    }

    #region Improve algoritms
    private void ProgressImprovement()
    {
        if (CanImproveCell)
        {
            int oldImprovementIndex = Mathf.FloorToInt(_society.ImprovementIndex);
            // The index grows by progress times the activity multiplier; a new improvement is
            // chosen only when its floor rises by exactly one, so a jump of two whole steps in one
            // turn selects nothing.
            _society.ImprovementIndex += ImprovementProgress * _activity.ImprovementMultiplicator;

            int improveIndex = Mathf.FloorToInt(_society.ImprovementIndex);

            // change to next imporovement
            if (improveIndex - oldImprovementIndex == 1)
            {
                var cells = GetSocietyCells();

                // check if there are any not improved cells with fitting landscape
                var notImprovedCells = cells.Where(c => !c.HasAnyImprovement);

                var improvedCells = cells.Where(c => c.HasAnyImprovement)
                    .Select(c => c.GetLastImprovement().Name)
                    .ToList();
                var priority = _activity.ImprovementPriority
                    .Select(i => GameContext.Current.Improvements[i])
                    .ToList();

                bool changed = false;
                // Walks priorities in order and makes each one that fits a free cell's landscape
                // current. A pasture stops the search 60% of the time (Random.value above 0.4);
                // any other fit stops it only if no improved cell already ends with it, otherwise
                // the search continues to a later fit.
                foreach (var improvement in priority)
                {
                    bool notImproved = notImprovedCells.Any(c =>
                        improvement.Landscapes.Contains(c.CellLandscape.ID));
                    if (notImproved)
                    {
                        CurrentImprovementId = improvement.Id;
                        changed = true;
                        if (CurrentImprovementId == "pasture" && UnityEngine.Random.value > 0.4f)
                        {
                            break;
                        }

                        if (!improvedCells.Any(i => i == improvement.Id))
                        {
                            break;
                        }
                    }
                }

                if (!changed)
                {
                    // When no priority fits a free cell, the priority at the old whole index is
                    // used.
                    CurrentImprovementId = _activity.ImprovementPriority[oldImprovementIndex];
                }
            }

            // Wrapping to 0 keeps the old whole index below the list length for the fallback
            // lookup above.
            if (improveIndex >= _activity.ImprovementPriority.Length)
            {
                _society.ImprovementIndex = 0;
            }
        }

        // Thicket progress advances every city-map turn, even without an activity.
        IncrementClearThicketIndex();
    }

    private void IncrementClearThicketIndex()
    {
        int previousIndex = Mathf.FloorToInt(_society.RemoveThicketIndex);
        // Progress 0.3 gives +0.09 per turn, so RemoveThickets turns true roughly once every 11 or
        // 12 turns.
        _society.RemoveThicketIndex += ImprovementProgress * 0.3f;

        int currentIndex = Mathf.FloorToInt(_society.RemoveThicketIndex);
        RemoveThickets = currentIndex - previousIndex == 1;
    }
    #endregion Improve algoritms

    /// <summary>
    /// Egypt map only: rebuilds the create-society task prices of one cell from land bonuses,
    /// population, army and task effects. The cell must already carry that task.
    /// </summary>
    public void UpdateCellResources(CellContext cell)
    {
        if (IsOnCityMap)
        {
            return;
        }

        var task = cell.FindTask(CreateSocietyTaskTemplate.TaskName);
        // The snapshot of existing keys is zeroed first so stale values vanish; only these
        // snapshotted keys receive the inefficiency and task multipliers further down.
        var prices = task.Prices.Keys.ToArray();
        foreach (var price in prices)
        {
            task.Prices[price] = 0;
        }
        if (!_populationPerCell.ContainsKey(cell.ID))
        {
            RecalculatePopulationPerCell(cell.ID);
        }
        // Uses the cached cell population, and falls back to the society total if the cache still
        // lacks the cell.
        int cellPopulation = _populationPerCell.ContainsKey(cell.ID) ? _populationPerCell[cell.ID] : Population;
        float multiplicator = GameContext.Current.GetEgyptCellPopulationModifier();
        foreach (var resourceAmount in cell.CellLandType.Bonus)
        {
            // Bonus amount times population over the map multiplier, per thousand: amount 5,
            // population 400 and multiplier 2 give 5 * 400 / 2 * 0.001 = 1.
            float value = resourceAmount.Amount * cellPopulation / multiplicator * 0.001f;
            task.Prices[resourceAmount.ResourceId] = value;
        }
        // This factor is 0 on trade cells and on landscapes other than oasis, floodplain and
        // forest, so those cells yield no army price.
        float removeArmyBonus = GetRemoveArmyModifier(cell);

        // A floodplain cell at population 400 gives 2 * 0.002 * 1 = 0.004.
        task.Prices["army"] = GetArmyPerCell(cell) * ArmyPerCellModifier * removeArmyBonus;
        foreach (var mod in task.PriceModifiers)
        {
            // Each modifier first adds and then multiplies: a price of 1 with add 0.5 and multiply
            // 2 becomes 3.
            task.Prices[mod.Key] = (task.Prices[mod.Key] + mod.Value.AddModifier) * mod.Value.MultiplyModifier;
        }


        float inefficiencyModifier = 1;
        // Cells of a society that is not independent are scaled by the global inefficiency
        // modifier.
        if (cell.SocietyContext.ControlType != SocietyControlType.Independent)
        {
            inefficiencyModifier = GameContext.Current.Events["Globals"].Get<float>("InefficiencyModifier");
        }

        float taskModifiers = 1f;
        // Debuffs are percents, so each present task multiplies by 1 - debuff / 100; the
        // dried-well case assigns rather than multiplies, but it is the first factor.
        if (cell.HasTask(DriedWellTaskTemplate.TaskName))
        {
            taskModifiers = 1f - 0.01f * DriedWellTaskTemplate.Debuff;
        }

        if (cell.HasTask(SwampRegionTaskTemplate.TaskName))
        {
            taskModifiers *= 1f - 0.01f * SwampRegionTaskTemplate.ResourceDebuff;
        }

        if (cell.HasTask(SandRegionTaskTemplate.TaskName))
        {
            taskModifiers *= 1f - 0.01f * SandRegionTaskTemplate.ResourceDebuff;
        }

        // The Hapi bonus is a fraction and applies only to non-city cells.
        if (!cell.CityCell && cell.HasTask(HapiTaskTemplate.TaskName))
        {
            taskModifiers *= 1f + HapiTaskTemplate.Bonus;
        }

        // Counts tasks whose name starts with the prefix and is shorter than 20 characters; the
        // bonus compounds per task, so a bonus of 10 with two tasks gives 1.1^2 = 1.21.
        var tasks = cell.AssignedTasks.ToArray()
            .Count(x => x.Name.StartsWith("Sneferu_House_") && x.Name.Length < 20);
        if (tasks > 0)
        {
            taskModifiers *= Mathf.Pow(1f + 0.01f * Global.SneferuHouseBonus, tasks);
        }

        foreach (var price in prices)
        {
            task.Prices[price] *= inefficiencyModifier * taskModifiers;
        }
        // update trade tasks
        if (cell.HasTask(TradeSocietyTaskTemplate.TaskName))
        {
            // If no price reaches 0.1, the trade task sets food to 0.1 divided by the trade income
            // percent, with a percent of zero treated as 1.
            bool value = true;
            foreach (var p in task.Prices.Values)
            {
                if (p >= 0.1f)
                {
                    value = false;
                    break;
                }
            }

            if (value)
            {
                float modifier = SocietyController.GetTradeIncomePercent(this);
                if (Mathf.Approximately(modifier, .0f))
                {
                    modifier = 1;
                }
                task.Prices["food"] = 0.1f / modifier;
            }
        }

        if (cell.HasTask(TradeSocietyTaskTemplate.TaskName))
        {
            // The trade luxury bonus is added after the multipliers, so it is not scaled by them;
            // the key is created first if missing.
            if (!task.Prices.ContainsKey("luxury"))
                task.Prices.Add("luxury", 0f);
            task.Prices["luxury"] += MathUtility.UnsignedToFloor(TradeSocietyTaskTemplate.GetLuxuryBonus(this, cell), 10);
        }

        // Applies the new prices to the cell's productivity.
        cell.UpdateProductivity();
    }

    public float GetArmyPerCell(CellContext cell)
    {
        float percentModifier = GetMaxArmyModifierByLandscapeType(cell.CellLandscape.ID);
        // Same formula as the projection in CountArmyWithIncrement, but on the current population
        // without the delta.
        return cell.Population / percentModifier * ArmyIncrementBalance;
    }

    public float GetRemoveArmyModifier(CellContext cell)
    {
        if (cell.FindTask(TradeSocietyTaskTemplate.TaskName) != null)
        {
            return 0;
        }

        if (cell.CellLandscape.ID != "landscape_oasis" && cell.CellLandscape.ID != "h_floodplain" && cell.CellLandscape.ID != "landscape_forest")
        {
            return 0;
        }
        return 1f;
    }

    /// <summary>
    /// The task names in this list always switch their source in NotifySocietyTasks, alongside
    /// strategic resources and improvements.
    /// </summary>
    static readonly string[] _sourceTypeUpdateNeedTask = new[] {"task_create_society_name", "task_trade_society_name"};

    #region Utility methods

    /// <summary>
    /// Отменить случайный простой таск (route bonus)
    /// </summary>
    private void CancelSimpleTask()
    {
        // Runs only when Random.value is at most 0.2, and cancels at most one task, taken from the
        // first cell that has any listed task.
        if (UnityEngine.Random.value > 0.2f)
        {
            return;
        }

        var cells = GetSocietyCells();
        foreach (var c in cells)
        {
            var cancelTasks = c.AssignedTasks.Select(t => t.Name)
                .Intersect(_simpleTaskToCancel)
                .ToList();
            if (cancelTasks.Count == 0)
            {
                continue;
            }

            // A random one of the matching task names on that cell is cancelled.
            var task = c.FindTask(cancelTasks.RandomElement());
            if (task != null)
            {
                c.CancelTask(task, false, true);
                return;
            }
        }
    }

    static string[] _simpleTaskToCancel = {
        "task_hippo_name",
        "task_birds_name",
        "task_crocodile_name",
        "task_hyenas_name",
        "task_lion_name",
        "task_fish_name",
        "task_antelope_name",
        "task_urus_name",
        "task_acacia_name",
        "task_papyrus_name",
        "task_savages_name",
        "task_wildcereals_name",
        "task_abandonedvillage_name",
        "task_fertileglade_name",
        "task_cursedplace_name",
        "task_deepquagmire_name"
    };

    public List<CellContext> GetSocietyCells()
    {
        var cells = IsOnCityMap ? GameContext.Current.City.Cells.Values : GameContext.Current.Egypt.Cells.Values;
        // Builds a new list on each call from whichever map the society lives on.
        return cells.Where(c => c.SocietyId == _society.Id).ToList();
    }

    public int GetSocietyCellsCount()
    {
        var cells = IsOnCityMap ? GameContext.Current.City.Cells.Values : GameContext.Current.Egypt.Cells.Values;
        return cells.Count(c => c.SocietyId == _society.Id);
    }

    public CellContext GetSocietyOriginCell()
    {
        // The origin lookup runs until it returns a cell, then stays cached.
        if (_originCell == null)
        {
            _originCell = FindSocietyOriginCell();
        }
        return _originCell;
    }

    public CellContext GetSocietyCellWithTask(string activeTask)
    {
        var cells = GetSocietyCells();
        // First tries an explored cell whose active effect task has the given name, then any
        // explored cell; returns null when none is explored.
        var society = cells.FirstOrDefault(s => s.IsExplored && s.ActiveEffectTask != null &&
                                                s.ActiveEffectTask.Name == activeTask)
                      ?? cells.FirstOrDefault(s => s.IsExplored);
        return society;
    }

    /// <summary>
    /// Find original cell of this society
    /// </summary>
    /// <returns></returns>
    protected CellContext FindSocietyOriginCell()
    {
        var cells = IsOnCityMap ? GameContext.Current.City.Cells.Values : GameContext.Current.Egypt.Cells.Values;
        var originCell = cells.FirstOrDefault(c => c.ID == _society.OriginalCellId);
        // An error is logged if the cell is missing, owned by another society or not flagged as
        // origin, but the lookup result, possibly null, is still returned.
        if (originCell == null || originCell.SocietyId != SocietyId || !originCell.IsSocietyOrigin)
        {
            Debug.LogError("Society missing origin cell");
        }
        return originCell;
    }

    /// <summary>
    /// Find projected resources produced by society's cells.
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, float> GetAllProductedResoures(bool forText = false, CellContext cellForTaxes = null)
    {
        // Collects this society's cells on the current map and defers to GetProductedResoures.
        var cells = IsOnCityMap ? GameContext.Current.City.Cells.Values : GameContext.Current.Egypt.Cells.Values;
        var societyCells = cells.Where(c => c.SocietyId == _society.Id).ToArray();
        return GetProductedResoures(societyCells, forText, cellForTaxes);
    }

    /// <summary>
    /// Find projected resources produced by cell or all at city map
    /// </summary>
    /// <param name="cell"></param>
    /// <returns></returns>
    public Dictionary<string, float> GetCellProductedResoures(CellContext cell, bool forText = false, CellContext cellForTaxes = null)
    {
        return GetProductedResoures(new[] { cell }, forText, cellForTaxes);
    }

    public Dictionary<string, float> GetProductedResoures(CellContext[] societyCells, bool forText = false, CellContext cellForTaxes = null)
    {
        var result = new Dictionary<string, float>();
        float modifier = 1.0f;

        // A taxes modifier, when a cell is given, scales every value summed below.
        if (cellForTaxes != null)
        {
            modifier = SocietyController.GetSocietyTaxesModifier(cellForTaxes);
        }

        if (IsOnCityMap)
        {
            foreach (var cell in societyCells)
            {
                // City map: improvement bonuses are merged with the cell's resource productivity
                // by key before the values are summed.
                var improvementBonuses = cell.GetImprovementBonus();

                // resources of improvement + resources of cell (all resources in improvement - strategic resources)
                foreach (var bonus in cell.CellResources)
                {
                    if (!improvementBonuses.ContainsKey(bonus.Key))
                    {
                        improvementBonuses.Add(bonus.Key, bonus.Value.Productivity);
                    }
                    else
                    {
                        improvementBonuses[bonus.Key] += bonus.Value.Productivity;
                    }
                }

                foreach (var pair in improvementBonuses)
                {
                    if (!result.ContainsKey(pair.Key))
                    {
                        result.Add(pair.Key, 0);
                    }

                    var value = pair.Value * modifier;
                    if (forText)
                    {
                        value = RoundProductivityForText(value);
                    }
                    result[pair.Key] += value;
                }
            }
        }
        else
        {
            // Egypt map: values come from the create-society task prices written by
            // UpdateCellResources, and cells without that task are skipped.
            foreach (var cell in societyCells)
            {
                var task = cell.FindTask(CreateSocietyTaskTemplate.TaskName);
                if (task == null)
                {
                    continue;
                }
                foreach (var pair in task.Prices)
                {
                    if (!result.ContainsKey(pair.Key))
                    {
                        result.Add(pair.Key, 0);
                    }
                    var value = pair.Value * modifier;
                    if (forText)
                    {
                        // With forText, each per-cell value is rounded down to 0.1 before summing,
                        // so a text total can be lower than the unrounded sum.
                        value = RoundProductivityForText(value);
                    }

                    result[pair.Key] += value;
                }
            }
        }

        // The result is rebuilt as a new dictionary in ResourceOrder key order.
        return result.OrderBy(r => r.Key, new ResourceOrder())
            .ToDictionary(k => k.Key, v => v.Value);
    }

    /// <summary>
    /// Sums the prices of every assigned task on every society cell, with the same taxes scaling
    /// and text rounding as GetProductedResoures.
    /// </summary>
    public Dictionary<string, float> CollectResourcesFromAllTasks(bool forText = false, CellContext cellForTaxes = null)
    {
        var result = new Dictionary<string, float>();
        var cells = GetSocietyCells();

        float modifier = cellForTaxes == null ? 1 : SocietyController.GetSocietyTaxesModifier(cellForTaxes);
        foreach (var cell in cells)
        {
            var cellTaskContexts = cell.AssignedTasks;
            foreach (var task in cellTaskContexts)
            {
                foreach (var pair in task.Prices)
                {
                    if (!result.ContainsKey(pair.Key))
                    {
                        result.Add(pair.Key, 0);
                    }
                    var value = pair.Value * modifier;
                    if (forText)
                    {
                        value = RoundProductivityForText(value);
                    }

                    result[pair.Key] += value;
                }
            }
        }

        return result.OrderBy(r => r.Key, new ResourceOrder())
            .ToDictionary(k => k.Key, v => v.Value);
    }

    private float RoundProductivityForText(float value)
    {
        // Floors to one decimal: 1.27 becomes 1.2 and -0.13 becomes -0.2, since the floor moves
        // negative values downward.
        return (float)(Math.Floor(value * 10) / 10.0f);
    }

    public Dictionary<string, float> GetAllBonusProductedResoures(bool forText = false)
    {
        // Returns null for independent societies, for controlled ones on the city map and for
        // friendly relations; controlled societies on the Egypt map give their full output.
        if (ControlType == SocietyControlType.Independent)
        {
            return null;
        }

        if (IsOnCityMap && ControlType == SocietyControlType.Controlled)
        {
            return null;
        }

        var relationship = PlayerRelationship();
        if (relationship.RelationshipId == "friendly")
        {
            return null;
        }

        var allValues = GetAllProductedResoures(forText);
        // Dependent societies give 30% of their output: food 2.0 becomes 0.6.
        if (ControlType == SocietyControlType.Dependent)
        {
            var keys = new List<string>(allValues.Keys);
            foreach (var key in keys)
            {
                allValues[key] = allValues[key] * 0.3f;
                if (forText)
                {
                    allValues[key] = RoundProductivityForText(allValues[key]);
                }
            }
        }
        return allValues;
    }

    protected bool CanAttackSociety(string societyId)
    {
        // A society never attacks itself; this check runs before an empty id is mapped to the
        // player.
        if (SocietyId == societyId)
        {
            return false;
        }

        if (String.IsNullOrEmpty(societyId))
        {
            societyId = "player";
        }

        // Both are part of enemy united army
        if (EnemyUnion && GameContext.Current.Societies[societyId].EnemyUnion)
        {
            return false;
        }

        SocietyRelationshipContext relationship = FindRelationship(societyId);
        if (relationship == null)
        {
            return true;
        }
        return relationship.Level < 33f;
    }

    public CellContext FindCellForAttack(bool attackOnlyPlayer = false, Func<string, bool> cellMatch = null)
    {
        if (cellMatch == null)
        {
            cellMatch = _ => true;
        }
        var globalCells = IsOnCityMap ? GameContext.Current.City.Cells : GameContext.Current.Egypt.Cells;
        var playerCells = globalCells.Values.Where(c => c.SocietyId == SocietyId).ToList();
        // With no cells of its own there is no origin for distances, so the cached target is
        // cleared.
        if (!playerCells.Any())
        {
            _possibleCellToAttack = null;
            return _possibleCellToAttack;
        }

        var orderedInDistance = IsOnCityMap
            ? GetWeightCityCells(attackOnlyPlayer, cellMatch)
            : GetWeightEgyptCells(playerCells, attackOnlyPlayer, cellMatch);
        if (!orderedInDistance.Any())
        {
            return null;
        }

        // Each candidate's depth is its largest distance to any of this society's cells.
        var depths = new Dictionary<string, int>(orderedInDistance.Count);
        foreach (var pair in orderedInDistance)
        {
            var current = globalCells[pair.Key];
            foreach (var playerCell in playerCells)
            {
                var depth = GameContext.Current.GetDepthBetweenCells(current.ID, playerCell.ID);
                if (!depths.ContainsKey(pair.Key))
                {
                    depths.Add(pair.Key, depth);
                }
                else
                {
                    if (depths[pair.Key] < depth)
                    {
                        depths[pair.Key] = depth;
                    }
                }
            }
        }
        // Pairwise fold: the running choice survives when it is strictly closer or strictly
        // heavier, otherwise the next candidate replaces it. Candidate A (depth 2, weight 5)
        // against B (depth 1, weight 3) keeps A, because 5 > 3.
        var minKey = orderedInDistance.Aggregate((l, r) =>
            (depths[l.Key] < depths[r.Key]) || (l.Value > r.Value) ? l : r).Key;

        _possibleCellToAttack = globalCells[minKey];
        return _possibleCellToAttack;
    }

    public float WeightCell(CellContext cell)
    {
        float value = 0;
        // A society origin outside a city counts -3; food and production add their productivity,
        // luxury adds double, despoiled cells count -10 and improved cells +2. Food 2, luxury 1
        // and an improvement give 2 + 2 + 2 = 6.
        if (cell.IsSocietyOrigin && !cell.CityCell)
        {
            value -= 3;
        }

        foreach (string s in _cellWeightResources)
        {
            if (cell.CellResources.ContainsKey(s))
            {
                int increment = s == "luxury" ? 2 : 1;
                value += (cell.CellResources[s].Productivity * increment);
            }
        }

        if (cell.HasTask("task_despoile_name"))
        {
            value -= 10f;
        }

        if (cell.HasAnyImprovement)
        {
            value += 2;
        }

        return value;
    }

    public bool CellCanBeAttacked(CellContext cell)
    {
        // Excludes unexplored cells, sea, river and water cells, and cells already under attack or
        // in unrest.
        return cell.IsExplored &&
               cell.CellLandscape.ID != "landscape_sea" &&
               cell.CellLandscape.ID != "h_river" &&
               cell.CellLandType.ID != "e_purewater" &&
               cell.CellLandType.ID != "land_sea" &&
               !cell.HasTask(CellUnderSocietyAttack.TaskName) &&
               !cell.HasTask(UnrestTaskTemplate.TaskName);
    }
    #endregion Utility methods

    /// <summary>
    /// Candidates are cells within 10 connections of any society cell. The first society cell that
    /// reaches a candidate fixes its weight, the distance weight times WeightCell, so a negative
    /// cell weight gives a negative score.
    /// </summary>
    protected Dictionary<string, float> GetWeightEgyptCells(List<CellContext> societyCells, bool attackOnlyPlayer, Func<string, bool> cellMatch)
    {
        var globalCells = GameContext.Current.Egypt.Cells;

        var orderedInDistance = new Dictionary<string, float>();
        foreach (var cell in societyCells)
        {
            var connectedCells = GameContext.Current.GetConnectedCells(cell.ID, 10);
            foreach (var cellInDistance in connectedCells)
            {
                CellContext c = globalCells[cellInDistance.Key];
                if (!CellCanBeAttacked(c)
                    || !CanAttackSociety(c.SocietyId)
                    || !cellMatch(c.ID))
                {
                    continue;
                }

                // With attackOnlyPlayer, cells owned by a society that is not player-controlled
                // are skipped; cells with no society still pass.
                if (attackOnlyPlayer && c.HasSociety && !c.SocietyContext.PlayerControlledSociety)
                {
                    continue;
                }

                if (!orderedInDistance.ContainsKey(cellInDistance.Key))
                {
                    // Distance 1 maps to index 0 and larger distances clamp to the last weight:
                    // distance 3 gives 0.6 and distance 7 gives 0.2. Distance 0 also uses index 0.
                    int w = cellInDistance.Value - 1;
                    if (w >= _weights.Length)
                    {
                        w = _weights.Length - 1;
                    }

                    if (cellInDistance.Value == 0)
                    {
                        w = 0;
                    }

                    orderedInDistance.Add(cellInDistance.Key, _weights[w]);
                    orderedInDistance[cellInDistance.Key] *= WeightCell(c);
                }
            }
        }
        return orderedInDistance;
    }

    /// <summary>
    /// Considers every city cell without distance weighting; an empty society id means the player,
    /// and CanAttackSociety is cached per society id.
    /// </summary>
    protected Dictionary<string, float> GetWeightCityCells(bool attackOnlyPlayer, Func<string, bool> cellMatch)
    {
        var globalCells = GameContext.Current.City.Cells;
        var orderedInDistance = new Dictionary<string, float>();

        // check if society can be attacked
        Dictionary<string, bool> canBeAttacked = new Dictionary<string, bool>();
        foreach (var pair in globalCells)
        {
            string societyId = String.IsNullOrEmpty(pair.Value.SocietyId) ? "player" : pair.Value.SocietyId;

            if (attackOnlyPlayer && societyId != "player")
            {
                continue;
            }

            if (!canBeAttacked.ContainsKey(societyId))
            {
                canBeAttacked.Add(societyId, CanAttackSociety(societyId));
            }

            if (!CellCanBeAttacked(pair.Value) || !canBeAttacked[societyId] || !cellMatch(pair.Value.ID))
            {
                continue;
            }

            orderedInDistance.Add(pair.Key, WeightCell(pair.Value));
        }
        return orderedInDistance;
    }

    public bool CanBeAddedToUnion()
    {
        // it doesn't contains issue with united army user - because he can move his society to single mode
        if (ControlType != SocietyControlType.Independent)
        {
            // can't join controlled or dependant society
            return false;
        }

        if (IsOnCityMap)
        {
            return false;
        }

        if (NonColonized)
        {
            return false;
        }

        if (SocietyController.IsUniqueCult(CultId))
        {
            // those cults can't be subjugated or annexed - they can't be controlled
            return false;
        }

        // Societies that are friendly with the player cannot join; the remaining checks also
        // require the origin cell to be explored.
        var relationship = PlayerRelationship();
        if (relationship.RelationshipId == "friendly")
        {
            return false;
        }

        // should not be part of enemy union yet
        return !EnemyUnion
               // should not be player
               && SocietyId != "player"
               // should not be horus
               && SocietyId != "horus"
               // should see at least one cell of this tribe
               && GetSocietyOriginCell().IsExplored;
    }

    public bool HasExploredCells()
    {
        return GetSocietyCells().Any(c => c.IsExplored);
    }

    /// <summary>
    /// With the camera option, ExploreEvent runs for each unexplored cell in id order; otherwise
    /// each cell is explored directly and then ExploreManager runs.
    /// </summary>
    public void ExploreAllCells(bool moveCameraToEach = false)
    {
        var cells = GetSocietyCells();
        if (moveCameraToEach)
        {
            var list = cells.Where(c => !c.IsExplored).OrderBy(x => x.ID).ToList();
            foreach (var cell in list)
            {
                GameContext.Current.RunEvent("ExploreEvent", cell);
            }
        }
        else
        {
            foreach (var cell in cells)
            {
                if (cell.IsExplored)
                {
                    continue;
                }

                cell.Explore();
                GameContext.Current.RunEvent("ExploreManager", cell);
            }
        }
    }

    public void CancelAllAttacks(string cancelledIconId = "icon_weapons", bool silentCancel = false)
    {
        // Iterates a copy because CancelAttack removes ids from AttackedCells; ids with no
        // matching cell are skipped.
        var cells = AttackedCells.ToList();
        foreach (var cell in cells)
        {
            var ctx = GameContext.Current.FindCell(cell);
            if (ctx == null)
            {
                continue;
            }
            CancelAttack(ctx, cancelledIconId, silentCancel);
        }
    }

    public void CancelAttack(CellContext attackedCell, string cancelledIconId = "icon_weapons", bool silentCancel = false)
    {
        // Removes the id, cancels the attack task and resets NpcAmount; unless silent, it fills
        // the AttackCancelled event's fields and then runs it.
        if (AttackedCells.Contains(attackedCell.ID))
        {
            AttackedCells.Remove(attackedCell.ID);
        }

        CellTaskContext task = attackedCell.FindTask(CellUnderSocietyAttack.TaskName);
        if (task != null)
        {
            attackedCell.CancelTask(task, false, true);
        }
        attackedCell.NpcAmount = 0;

        if (silentCancel)
        {
            return;
        }

        Events.AttackCancelled attackCancelledEvent = GameContext.Current.Events["AttackCancelled"] as Events.AttackCancelled;
        attackCancelledEvent.CellId = attackedCell.ID;
        attackCancelledEvent.IconId = cancelledIconId;
        attackCancelledEvent.SocietyId = SocietyId;

        GameContext.Current.RunEvent("AttackCancelled", null);
    }

    public void ReturnToOriginCult()
    {
        CultId = _society.OriginCultId;
    }

    private void RemoveAllNotBusyWorkers()
    {
        var cells = GetSocietyCells();
        foreach (var cell in cells)
        {
            // Cells busy with an active effect task or with no workers are skipped; RemoveWorker
            // is called once on each remaining cell.
            if (cell.ActiveEffectTask != null || cell.WorkersCount == 0)
            {
                continue;
            }
            cell.RemoveWorker();
        }
    }

    private float GetImproveRegionPopulationBonus()
    {
        // Пока сняли эти баффы
        return 0f;
    }

    /// <summary>
    /// Unlike RemoveAllNotBusyWorkers, RemoveWorker is called on every society cell without any
    /// checks.
    /// </summary>
    public void RemovePlayerWorkers()
    {
        var cells = GetSocietyCells();
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].RemoveWorker();
        }
    }

    /// <summary>
    /// A value of 0 means no roll has been made yet; the roll lies in [100, 161] because the
    /// integer Range excludes 162, and it is reused until RandomizeArmy runs again.
    /// </summary>
    protected int _randomArmy;
    protected int RandomArmy
    {
        get
        {
            if (_randomArmy == 0)
                RandomizeArmy();
            return _randomArmy;
        }
    }

    public void RandomizeArmy()
    {
        _randomArmy = UnityEngine.Random.Range(100, 162);
    }

    /// <summary>
    /// Upper Egypt attack size: the NarmerWeakening reason uses the random army and
    /// NarmerCounterAttack returns 9% of the base times the Libyan modifier with nothing else
    /// applied. civilWarRaid multiplies 0.5 * 0.5 * 1.5 = 0.375, so army 200 with a general
    /// modifier of 1 gives 75; civilWarAnnexation multiplies by 0.5.
    /// </summary>
    public int GetAttackArmyCount_UpperEgypt(bool playerAttacker, string attackReason, CellContext attackedCell)
    {
        bool npcNarmerWeakneningAttack = attackReason == "NarmerWeakening";

        int value = 0;
        if (npcNarmerWeakneningAttack)
        {
            value = RandomArmy;
        }
        else
        {
            value = GetArmyForAttackCount();
        }

        if (attackReason == "NarmerCounterAttack")
        {
            Events.Globals globalsEvent = GameContext.Current.Events["Globals"] as Events.Globals;
            float libyanArmyModifier = globalsEvent.LibyanArmyModifier;

            return Mathf.FloorToInt(value * 0.09f * libyanArmyModifier);
        }

        float civilWarAnnexationModifier = (attackReason == "civilWarAnnexation" || attackReason == "civilWarRaid")
            ? 0.5f : 1f;
        float civilWarRaidModifier = attackReason == "civilWarRaid" ? 0.5f : 1f;
        float upperEgyptArmyModifier = attackReason == "civilWarRaid" ? ((2f + 1f) / 2f) : 1f;
        float generalArmyModifier = GetDefaultArmyModifiers(playerAttacker, attackReason, attackedCell);

        return Mathf.FloorToInt(value * generalArmyModifier * civilWarAnnexationModifier * civilWarRaidModifier *
                                upperEgyptArmyModifier);
    }
}
