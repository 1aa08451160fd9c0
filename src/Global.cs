/*
 * Holds game-wide settings, modifiers, lookup tables and text helpers for a game with a city map
 * and an Egypt map; many of its values live on the current game's "globals" event and are read
 * through GameContext.Current. InitGlobal runs at the start of a game: it records the chosen start
 * bonuses and cult, resets the Osiris base power, reseeds Unity's random generator and builds the
 * exploration price tables that AddExploreTask and GetExplorePriceByCellID read. Percentage
 * modifiers come in Add/Remove pairs that multiply a stored factor by a value and by its
 * reciprocal. Several of these pairs also push the change into cells, tasks or resource sources
 * already on the maps. The rest turns turn numbers, cell ids and cult settings into population
 * figures, cult bonuses, mummy counts and localized tooltip strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Assets.Utils;

using Events;

using UnityEngine;

public static class Global
{
    /// <summary>
    /// Localization-style keys rather than display text, all sharing the architect_name_ prefix.
    /// </summary>
    public static readonly string[] ArchitectNames =
    {
        "architect_name_ankhhaf",
        "architect_name_buneb",
        "architect_name_djaty",
        "architect_name_harkhuf",
        "architect_name_inkaef",
        "architect_name_iunmin",
        "architect_name_kaemqed",
        "architect_name_kakhent",
        "architect_name_khentimeresh",
        "architect_name_khnumhotep",
        "architect_name_mindjedef",
        "architect_name_minnefer",
        "architect_name_nebemakhet",
        "architect_name_neserkauhor",
        "architect_name_seshi",
        "architect_name_perneb",
        "architect_name_raherka",
        "architect_name_rahotep",
        "architect_name_ranefer",
        "architect_name_sneferukhaf",
        "architect_name_senedjemib",
    };

    public static bool InstantBuildingModeEnabled;
    public static bool SilentBuildingMode;
    public static bool DisableCellIcons;
    public static bool DisableCellWorkers;
    public static bool DisableTooltips;

    public static bool DemoGuardInitialized;

    public static bool AnimationDisabled;
    public static bool CloudsDisabled;
    public static bool RiverDisabled;
    public static bool MainTerrianDisabled;
    public static bool BorderTerrianDisabled;

    public static bool CustomizeWonderInProgress;

    public static readonly float FoodPopulationConsumption = 1f;

    public static readonly float LuxuryPopulationConsumprion = 0.1f;

    private const int Seed = 42;
    public static float BuffForBuilding = 1;

    /// <summary>
    /// The five possible start cells. Their order must match the order of the first five tables
    /// built in InitExplorePrice, because GetExplorePriceByCellID maps MH02 to table 0 through MH16
    /// to table 4. Each one also has a tutorial target in GetExploringCellForTutorial.
    /// </summary>
    private static readonly string[] _startedCells = new[] { "MH02", "MH04", "MH12", "MH14", "MH16" };

    /// <summary>
    /// Flat amount subtracted from a cell's exploration price in AddExploreTask, where the result
    /// is clamped at zero.
    /// </summary>
    public static float explorationComplexityDiscount = 0;
    /// <summary>
    /// Read straight from the typed Globals event field, while SetExploreComplexityModRaw reads and
    /// writes it through Get and Set with a key.
    /// </summary>
    public static float explorationComplexityMod { get { return (GameContext.Current.Events["globals"] as Events.Globals).explorationComplexityMod; } }

    public static bool SethInspirationEnabled = false;

    public static int SneferuHouseBonus = 30;

    /// <summary>
    /// Six tables mapping cell id to exploration price, built by InitExplorePrice. Indexes 0 to 4
    /// belong to the start cells in _startedCells order and index 5 to the Egypt map. The field is
    /// null until InitExplorePrice has run.
    /// </summary>
    public static List<Dictionary<string, int>> ExplorePrice;

    public const int ResourceDevelopmentDuration = 4;

    /// <summary>
    /// Cache behind GlobalsEvent; Flush sets it back to null.
    /// </summary>
    private static Events.Globals _globalsEvent;
    
    /// <summary>
    /// Must run once per new game, after the start bonuses are chosen, because it reads them and
    /// writes the results into the globals event. Each of the four bonus columns needs a selected
    /// bonus: First throws InvalidOperationException when nothing matches. The later steps reset
    /// the static Osiris base power, reseed the random generator and rebuild ExplorePrice, so a
    /// second call replaces the earlier price tables.
    /// </summary>
    public static void InitGlobal()
    {
        // freewill is checked before lastjudgment, and with neither selected the mode is "Seed".
        // Only "HalfSeed" changes how ChallengeRandom draws.
        SelectedStartBonusSeed = GameContext.Current.Bonuses["start_random_freewill"].Selected ? "NoSeed" : GameContext.Current.Bonuses["start_random_lastjudgment"].Selected ? "HalfSeed" : "Seed";

        var bonus1 = GameContext.Current.Bonuses.First(x => x.Value.Column == 1 && x.Value.Selected).Key;
        GameContext.Current.Events["globals"].Set("start_bonus_id_1", bonus1);
        var bonus2 = GameContext.Current.Bonuses.First(x => x.Value.Column == 2 && x.Value.Selected).Key;
        GameContext.Current.Events["globals"].Set("start_bonus_id_2", bonus2);
        var bonus3 = GameContext.Current.Bonuses.First(x => x.Value.Column == 3 && x.Value.Selected).Key;
        GameContext.Current.Events["globals"].Set("start_bonus_id_3", bonus3);
        var bonus4 = GameContext.Current.Bonuses.First(x => x.Value.Column == 4 && x.Value.Selected).Key;
        GameContext.Current.Events["globals"].Set("start_bonus_id_4", bonus4);
        // The column-4 bonus also chooses the main cult.
        SetSelectedMainCult(bonus4);

        // The no_gods option turns off Osiris's base power. This static field is set only here,
        // so each new game starts from its own value.
        Global.OsirisBasicPowerBonus = Global.GameParamSelected("no_gods") ? 0 : 4;
        // Reseeds from the clock, so every draw made after this point differs from game to game.
        InitSeedRandom();
        InitExplorePrice();
    }

    /// <summary>
    /// Maps the three spirits bonuses to a cult name. Any other id leaves SelectedStartBonusCult as
    /// it was.
    /// </summary>
    public static void SetSelectedMainCult(string bonus4)
    {
        if (bonus4 == "start_spirits_frendly")
            SelectedStartBonusCult = "Horus";
        if (bonus4 == "start_spirits_neutral")
            SelectedStartBonusCult = "Ptah";
        if (bonus4 == "start_spirits_evil")
            SelectedStartBonusCult = "Seth";
    }

    /// <summary>
    /// Stored on the globals event rather than in a static field, so the value follows
    /// GameContext.Current. The other key-based properties below work the same way.
    /// </summary>
    public static string SelectedStartBonusSeed
    {
        get { return GameContext.Current.Events["globals"].Get<string>("SelectedStartBonusSeed"); }
        set { GameContext.Current.Events["globals"].Set("SelectedStartBonusSeed", value); }
    }

    public static string SelectedStartBonusCult
    {
        get { return GameContext.Current.Events["globals"].Get<string>("SelectedStartBonusCult"); }
        set { GameContext.Current.Events["globals"].Set("SelectedStartBonusCult", value); }
    }

    /// <summary>
    /// Picks the start cell lazily. When the stored value is null or empty, it draws one of the
    /// five _startedCells with Random, whose upper bound is exclusive, and stores the result. Later
    /// reads return the same cell. The first read therefore uses up one draw from Unity's shared
    /// random state.
    /// </summary>
    public static string StartCell
    {
        get
        {
            var cell = GameContext.Current.Events["globals"].Get<string>("StartCell");
            if (string.IsNullOrEmpty(cell))
            {
                var index = Random(0, _startedCells.Length);
                cell = _startedCells[index];
                GameContext.Current.Events["globals"].Set("StartCell", cell);
            }
            
            return cell;
        }
    }
    
    public static string EgyptCell
    {
        get { return GameContext.Current.Events["globals"].Get<string>("EgyptCell"); }
        set { GameContext.Current.Events["globals"].Set("EgyptCell", value); }
    }

    /// <summary>
    /// Percent cut in exploration time: 20 gives a factor of 0.8. RemoveExploreDurationMod applies
    /// the reciprocal, 1.25, which brings the stored modifier back to its value up to float
    /// rounding. The pair only cancels for values below 100.
    /// </summary>
    public static void AddExploreDurationMod(float value)
    {
        float buff = 1 - (value * 0.01f);
        SetExploreComplexityModRaw(buff);
    }

    public static void RemoveExploreDurationMod(float value)
    {
        float buff = 1 / (1 - (value * 0.01f));
        SetExploreComplexityModRaw(buff);
    }
    
    /// <summary>
    /// Multiplies the stored modifier and rescales the explore tasks already on both maps. Tasks at
    /// complexity 1 or lower are left alone. Because of the floor, an add followed by a remove can
    /// change a task: with 20, complexity 3 becomes floor(2.4) = 2 and then floor(2.5) = 2.
    /// </summary>
    private static void SetExploreComplexityModRaw(float value)
    {
        GameContext.Current.Events["globals"].Set("explorationComplexityMod", GameContext.Current.Events["globals"].Get<float>("explorationComplexityMod") * value);

        IEnumerable<CellContext> cells = GameContext.Current.City.GetAllCells().Concat(GameContext.Current.Egypt.GetAllCells());
        foreach (CellContext cell in cells)
        {
            var exploreTask = cell.FindTask(ExploreTaskTemplate.TaskName);
            if (exploreTask != null)
            {
                if (exploreTask.Complexity > 1)
                    exploreTask.Complexity = Mathf.FloorToInt(exploreTask.Complexity * value);
            }
        }
    }
    
    /// <summary>
    /// True once the globals event's is_hierakonpolis_united flag is set.
    /// </summary>
    public static bool EgyptMapUnlocked
    {
        get { return (GameContext.Current.Events["globals"] as Events.Globals).is_hierakonpolis_united; }
    }
    
    public static int LimitTurnCaravan
    {
        get { return GameContext.Current.Events["globals"].Get<int>("LimitTurnCaravan"); }
        set { GameContext.Current.Events["globals"].Set("LimitTurnCaravan", value); }
    }

    public static string InProgressWonderQuestId
    {
        get { return GameContext.Current.Events["globals"].Get<string>("InProgressWonderQuestId"); }
        set { GameContext.Current.Events["globals"].Set("InProgressWonderQuestId", value); }
    }

    public static float EvilRandomWonderEventsModifier
    {
        get { return GameContext.Current.Events["globals"].Get<float>("EvilRandomWonderEventsModifier"); }
        set { GameContext.Current.Events["globals"].Set("EvilRandomWonderEventsModifier", value); }
    }

    public static float WonderDurationModifier
    {
        get { return GameContext.Current.Events["globals"].Get<float>("WonderDurationModifier"); }
        set { GameContext.Current.Events["globals"].Set("WonderDurationModifier", value); }
    }

    /// <summary>
    /// Stacks a percent increase onto WonderDurationModifier: 25 multiplies it by 1.25, and
    /// RemoveWonderDurationModifier(25) multiplies by 0.8 to undo it. Stacked adds compound, so two
    /// adds of 25 give 1.5625, not 1.5.
    /// </summary>
    public static void AddWonderDurationModifier(float modifier)
    {
        var bonus = 1f + (modifier * 0.01f);
        WonderDurationModifier *= bonus;
    }

    public static void RemoveWonderDurationModifier(float modifier)
    {
        var bonus = 1f / (1f + (modifier * 0.01f));
        WonderDurationModifier *= bonus;
    }

    /// <summary>
    /// Read-only. It changes only through the Add/Remove pair below, which multiply the stored
    /// value by 1 − p/100 and by its reciprocal.
    /// </summary>
    public static float PalaceGalleryBonusDebuff
    {
        get { return GameContext.Current.Events["globals"].Get<float>("PalaceGalleryBonusDebuff"); }
    }

    public static void AddPalaceGalleryBonusDebuff(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetPalaceGalleryBonusDebuff(modifierValue);
    }

    public static void RemovePalaceGalleryBonusDebuff(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetPalaceGalleryBonusDebuff(modifierValue);
    }

    /// <summary>
    /// Used by both Add and Remove. It reads the stored factor and writes back the product, so
    /// calls compound in any order. Example: a stored 1 becomes 0.9 after adding 10, and removing
    /// 10 multiplies by 1/0.9 to give 1 again.
    /// </summary>
    private static void SetPalaceGalleryBonusDebuff(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("PalaceGalleryBonusDebuff") * modifier;
        GameContext.Current.Events["globals"].Set("PalaceGalleryBonusDebuff", productivity);
    }

    /// <summary>
    /// Same debuff scheme as the palace gallery value, stored under its own key.
    /// </summary>
    public static float ColossalSizeBonusDebuff
    {
        get { return GameContext.Current.Events["globals"].Get<float>("ColossalSizeBonusDebuff"); }
    }

    public static void AddColossalSizeBonusDebuff(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetColossalSizeBonusDebuff(modifierValue);
    }

    public static void RemoveColossalSizeBonusDebuff(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetColossalSizeBonusDebuff(modifierValue);
    }

    /// <summary>
    /// Same read-multiply-write step as SetPalaceGalleryBonusDebuff.
    /// </summary>
    private static void SetColossalSizeBonusDebuff(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("ColossalSizeBonusDebuff") * modifier;
        GameContext.Current.Events["globals"].Set("ColossalSizeBonusDebuff", productivity);
    }

    /// <summary>
    /// Unlike the two debuffs above, this factor grows: adding 10 multiplies it by 1.1, and the
    /// matching remove multiplies by 1/1.1.
    /// </summary>
    public static float SmallSizeBonusBuff
    {
        get { return GameContext.Current.Events["globals"].Get<float>("SmallSizeBonusBuff"); }
    }

    public static void AddSmallSizeBonusBuff(float modifier)
    {
        var modifierValue = 1f + (modifier * 0.01f);
        SetSmallSizeBonusBuff(modifierValue);
    }

    public static void RemoveSmallSizeBonusBuff(float modifier)
    {
        var modifierValue = 1f / (1f + (modifier * 0.01f));
        SetSmallSizeBonusBuff(modifierValue);
    }

    private static void SetSmallSizeBonusBuff(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("SmallSizeBonusBuff") * modifier;
        GameContext.Current.Events["globals"].Set("SmallSizeBonusBuff", productivity);
    }

    /// <summary>
    /// Seeds Unity's global generator from the clock's tick count. The cast to int keeps only the
    /// low 32 bits. Every later Random, ChallengeRandom and UnityEngine.Random call in this class
    /// draws from this shared state.
    /// </summary>
    public static void InitSeedRandom()
    {
        UnityEngine.Random.InitState((int) DateTime.Now.Ticks);
    }

    /// <summary>
    /// The int overload of UnityEngine.Random.Range includes min and excludes max, so Random(0, 5)
    /// returns 0 to 4, and min equal to max returns min.
    /// </summary>
    public static int Random(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    // we need to save the old state and restore it to save the gameplay state of previously started game
    public static int ChallengeRandom(int min, int max)
    {
        // Outside HalfSeed mode the draw comes from the shared stream and advances it. In HalfSeed
        // mode it comes from a clock-seeded state, and the earlier state is put back afterwards,
        // so the main sequence goes on as if this call never happened.
        if (Global.SelectedStartBonusSeed != "HalfSeed")
            return UnityEngine.Random.Range(min, max);
        UnityEngine.Random.State oldState = UnityEngine.Random.state;
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
        int ret = UnityEngine.Random.Range(min, max);
        UnityEngine.Random.state = oldState;
        return ret;
    }

    /// <summary>
    /// Each start cell has one fixed city cell that serves as the tutorial's exploration target;
    /// AddExploreTask gives that cell complexity 2. An unknown start cell yields an empty string.
    /// </summary>
    public static string GetExploringCellForTutorial()
    {
        switch (StartCell)
        {
            case "MH02": return "MG12";
            case "MH04": return "MG15";
            case "MH12": return "MG01";
            case "MH14": return "MG05";
            case "MH16": return "MG07";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Either queues exploration of a cell or explores it at once. Explored cells are skipped
    /// silently, and cells that already have an explore task are skipped with a warning. A table
    /// price of 0 explores at once: each start table prices its own start cell at 0, and the Egypt
    /// table prices ED03 at 0. In all other cases a complexity is chosen and an ExploreTaskTemplate
    /// creates the task.
    /// </summary>
    public static void AddExploreTask(CellContext cell)
    {
        if (cell.IsExplored)
        {
            return;
        }
        
        if (cell.HasTask(ExploreTaskTemplate.TaskName))
        {
            Debug.LogWarning("Cell already has explore task: cancelled");
            return;
        }

        // The check uses the table value before the discount, so only a table price of 0, not a
        // discounted one, skips the task.
        if (GetExplorePriceByCellID(cell.ID) == 0)
        {
            cell.Explore();
            return;
        }

        var price =  GetExplorePriceByCellID(cell.ID) - explorationComplexityDiscount;

        if (price < 0)
        {
            price = 0;
        }

        int complexity = 0;

        // Both conditions are required, so the tutorial target gets a fixed 2 only while the
        // tutorial is on and gets a random complexity in normal games.
        if (GameContext.Current.IsTutorialOn && cell.ID == GetExploringCellForTutorial())
        {
            complexity = 2; 
        } else
        {
            // City cells get 1 to 3 because Range's max of 4 is exclusive. Other cells take their
            // complexity from their threat level.
            complexity = cell.CityCell ? UnityEngine.Random.Range(1, 4) : GetComplexityByThreatLevel(cell.ThreatLevel);
        }
        
        var template = new ExploreTaskTemplate(complexity);

        template.CreateTaskFrom(cell);
    }

    /// <summary>
    /// Threat 0–1 gives 2, 2–3 gives 4, 4 gives 8 and 5 gives 16. Any other value, negatives
    /// included, gives 32.
    /// </summary>
    private static int GetComplexityByThreatLevel(int threatLevel)
    {
        switch (threatLevel)
        {
            case 0: return 2;
            case 1: return 2;
            case 2: return 4;
            case 3: return 4;
            case 4: return 8;
            case 5: return 16;
            default: return 32;
        }
    }

    /// <summary>
    /// Egypt cells always use table 5, and city cells use the table of the current start cell.
    /// Reading StartCell here can pick and store a start cell if none is stored yet. ExplorePrice
    /// must already be built, and the dictionary indexer throws KeyNotFoundException for an id
    /// missing from the chosen table.
    /// </summary>
    public static int GetExplorePriceByCellID(string ID)
    {
        // Linear scan over all Egypt cells comparing IDs, repeated on every call.
        if (GameContext.Current.Egypt.Cells.Any(entry => entry.Value.ID == ID))
            return ExplorePrice[5][ID];
        if (StartCell == "MH02")
            return ExplorePrice[0][ID];
        if (StartCell == "MH04")
            return ExplorePrice[1][ID];
        if (StartCell == "MH12")
            return ExplorePrice[2][ID];
        if (StartCell == "MH14")
            return ExplorePrice[3][ID];
        if (StartCell == "MH16")
            return ExplorePrice[4][ID];
        else
            return 0;
    }

    /// <summary>
    /// Rebuilds all six tables from scratch. The order of the ExplorePrice.Add calls fixes the
    /// table indexes that GetExplorePriceByCellID uses, so a table for a new start cell must go in
    /// at the matching position. Dictionary.Add throws ArgumentException if a cell id is repeated
    /// within one table.
    /// </summary>
    public static void InitExplorePrice()
    {
        ExplorePrice = new List<Dictionary<string, int>>();

        // Table 0, used when the game starts at MH02. MH02 itself costs 0, so AddExploreTask
        // explores it straight away.
        Dictionary<string, int> MH02 = new Dictionary<string, int>();
        MH02.Add("MS01", 8);
        MH02.Add("MS02", 8);
        MH02.Add("MS03", 8);
        MH02.Add("MS04", 8);
        MH02.Add("MS05", 8);
        MH02.Add("MS06", 8);
        MH02.Add("MS07", 8);
        MH02.Add("MS08", 8);
        MH02.Add("MS09", 8);
        MH02.Add("MV01", 8);
        MH02.Add("MV02", 8);
        MH02.Add("MV03", 8);
        MH02.Add("MV04", 8);
        MH02.Add("MG01", 6);
        MH02.Add("MG02", 4);
        MH02.Add("MG03", 6);
        MH02.Add("MG04", 4);
        MH02.Add("MG05", 4);
        MH02.Add("MG06", 6);
        MH02.Add("MG07", 6);
        MH02.Add("MG08", 6);
        MH02.Add("MG09", 4);
        MH02.Add("MG10", 6);
        MH02.Add("MG11", 4);
        MH02.Add("MG12", 2);
        MH02.Add("MG13", 2);
        MH02.Add("MG14", 2);
        MH02.Add("MG15", 4);
        MH02.Add("MG16", 4);
        MH02.Add("MG17", 4);
        MH02.Add("MG18", 6);
        MH02.Add("MG19", 6);
        MH02.Add("MG20", 6);
        MH02.Add("MG21", 6);
        MH02.Add("MG22", 6);
        MH02.Add("MH11", 6);
        MH02.Add("MH12", 6);
        MH02.Add("MH13", 6);
        MH02.Add("MH14", 6);
        MH02.Add("MH15", 6);
        MH02.Add("MH16", 6);
        MH02.Add("MH17", 6);
        MH02.Add("MH01", 2);
        MH02.Add("MH02", 0);
        MH02.Add("MH03", 4);
        MH02.Add("MH04", 4);
        MH02.Add("MH05", 6);
        MH02.Add("MW01", 4);
        MH02.Add("MW02", 2);
        MH02.Add("MW03", 2);
        MH02.Add("MW04", 4);
        MH02.Add("MW05", 6);
        ExplorePrice.Add(MH02);

        // Table 1, for start cell MH04, which is priced at 0 here.
        Dictionary<string, int> MH04 = new Dictionary<string, int>();
        MH04.Add("MS01", 8);
        MH04.Add("MS02", 8);
        MH04.Add("MS03", 8);
        MH04.Add("MS04", 8);
        MH04.Add("MS05", 8);
        MH04.Add("MS06", 8);
        MH04.Add("MS07", 8);
        MH04.Add("MS08", 8);
        MH04.Add("MS09", 8);
        MH04.Add("MV01", 8);
        MH04.Add("MV02", 8);
        MH04.Add("MV03", 8);
        MH04.Add("MV04", 8);
        MH04.Add("MG01", 6);
        MH04.Add("MG02", 6);
        MH04.Add("MG03", 6);
        MH04.Add("MG04", 6);
        MH04.Add("MG05", 4);
        MH04.Add("MG06", 4);
        MH04.Add("MG07", 6);
        MH04.Add("MG08", 6);
        MH04.Add("MG09", 6);
        MH04.Add("MG10", 6);
        MH04.Add("MG11", 6);
        MH04.Add("MG12", 6);
        MH04.Add("MG13", 2);
        MH04.Add("MG14", 4);
        MH04.Add("MG15", 2);
        MH04.Add("MG16", 4);
        MH04.Add("MG17", 4);
        MH04.Add("MG18", 2);
        MH04.Add("MG19", 4);
        MH04.Add("MG20", 4);
        MH04.Add("MG21", 4);
        MH04.Add("MG22", 4);
        MH04.Add("MH11", 6);
        MH04.Add("MH12", 6);
        MH04.Add("MH13", 6);
        MH04.Add("MH14", 6);
        MH04.Add("MH15", 6);
        MH04.Add("MH16", 6);
        MH04.Add("MH17", 6);
        MH04.Add("MH01", 6);
        MH04.Add("MH02", 4);
        MH04.Add("MH03", 2);
        MH04.Add("MH04", 0);
        MH04.Add("MH05", 2);
        MH04.Add("MW01", 6);
        MH04.Add("MW02", 6);
        MH04.Add("MW03", 4);
        MH04.Add("MW04", 4);
        MH04.Add("MW05", 4);
        ExplorePrice.Add(MH04);

        // Table 2, for start cell MH12, which is priced at 0 here.
        Dictionary<string, int> MH12 = new Dictionary<string, int>();
        MH12.Add("MS01", 4);
        MH12.Add("MS02", 2);
        MH12.Add("MS03", 4);
        MH12.Add("MS04", 2);
        MH12.Add("MS05", 4);
        MH12.Add("MS06", 4);
        MH12.Add("MS07", 6);
        MH12.Add("MS08", 6);
        MH12.Add("MS09", 6);
        MH12.Add("MV01", 6);
        MH12.Add("MV02", 6);
        MH12.Add("MV03", 6);
        MH12.Add("MV04", 6);
        MH12.Add("MG01", 2);
        MH12.Add("MG02", 4);
        MH12.Add("MG03", 2);
        MH12.Add("MG04", 4);
        MH12.Add("MG05", 4);
        MH12.Add("MG06", 6);
        MH12.Add("MG07", 6);
        MH12.Add("MG08", 6);
        MH12.Add("MG09", 6);
        MH12.Add("MG10", 8);
        MH12.Add("MG11", 8);
        MH12.Add("MG12", 8);
        MH12.Add("MG13", 6);
        MH12.Add("MG14", 4);
        MH12.Add("MG15", 6);
        MH12.Add("MG16", 8);
        MH12.Add("MG17", 8);
        MH12.Add("MG18", 8);
        MH12.Add("MG19", 8);
        MH12.Add("MG20", 8);
        MH12.Add("MG21", 8);
        MH12.Add("MG22", 8);
        MH12.Add("MH11", 2);
        MH12.Add("MH12", 0);
        MH12.Add("MH13", 2);
        MH12.Add("MH14", 4);
        MH12.Add("MH15", 6);
        MH12.Add("MH16", 6);
        MH12.Add("MH17", 6);
        MH12.Add("MH01", 6);
        MH12.Add("MH02", 6);
        MH12.Add("MH03", 6);
        MH12.Add("MH04", 6);
        MH12.Add("MH05", 8);
        MH12.Add("MW01", 6);
        MH12.Add("MW02", 6);
        MH12.Add("MW03", 6);
        MH12.Add("MW04", 6);
        MH12.Add("MW05", 6);
        ExplorePrice.Add(MH12);

        // Table 3, for start cell MH14, which is priced at 0 here.
        Dictionary<string, int> MH14 = new Dictionary<string, int>();
        MH14.Add("MS01", 8);
        MH14.Add("MS02", 6);
        MH14.Add("MS03", 6);
        MH14.Add("MS04", 4);
        MH14.Add("MS05", 4);
        MH14.Add("MS06", 2);
        MH14.Add("MS07", 4);
        MH14.Add("MS08", 8);
        MH14.Add("MS09", 6);
        MH14.Add("MV01", 4);
        MH14.Add("MV02", 2);
        MH14.Add("MV03", 6);
        MH14.Add("MV04", 6);
        MH14.Add("MG01", 4);
        MH14.Add("MG02", 4);
        MH14.Add("MG03", 2);
        MH14.Add("MG04", 4);
        MH14.Add("MG05", 2);
        MH14.Add("MG06", 4);
        MH14.Add("MG07", 6);
        MH14.Add("MG08", 6);
        MH14.Add("MG09", 8);
        MH14.Add("MG10", 8);
        MH14.Add("MG11", 8);
        MH14.Add("MG12", 8);
        MH14.Add("MG13", 6);
        MH14.Add("MG14", 8);
        MH14.Add("MG15", 6);
        MH14.Add("MG16", 8);
        MH14.Add("MG17", 8);
        MH14.Add("MG18", 8);
        MH14.Add("MG19", 8);
        MH14.Add("MG20", 6);
        MH14.Add("MG21", 8);
        MH14.Add("MG22", 8);
        MH14.Add("MH11", 6);
        MH14.Add("MH12", 4);
        MH14.Add("MH13", 2);
        MH14.Add("MH14", 0);
        MH14.Add("MH15", 2);
        MH14.Add("MH16", 4);
        MH14.Add("MH17", 6);
        MH14.Add("MH01", 6);
        MH14.Add("MH02", 6);
        MH14.Add("MH03", 6);
        MH14.Add("MH04", 6);
        MH14.Add("MH05", 8);
        MH14.Add("MW01", 6);
        MH14.Add("MW02", 6);
        MH14.Add("MW03", 4);
        MH14.Add("MW04", 4);
        MH14.Add("MW05", 6);
        ExplorePrice.Add(MH14);

        // Table 4, for start cell MH16, which is priced at 0 here.
        Dictionary<string, int> MH16 = new Dictionary<string, int>();
        MH16.Add("MS01", 8);
        MH16.Add("MS02", 8);
        MH16.Add("MS03", 6);
        MH16.Add("MS04", 6);
        MH16.Add("MS05", 6);
        MH16.Add("MS06", 6);
        MH16.Add("MS07", 2);
        MH16.Add("MS08", 4);
        MH16.Add("MS09", 4);
        MH16.Add("MV01", 4);
        MH16.Add("MV02", 2);
        MH16.Add("MV03", 4);
        MH16.Add("MV04", 2);
        MH16.Add("MG01", 6);
        MH16.Add("MG02", 8);
        MH16.Add("MG03", 6);
        MH16.Add("MG04", 6);
        MH16.Add("MG05", 4);
        MH16.Add("MG06", 2);
        MH16.Add("MG07", 2);
        MH16.Add("MG08", 4);
        MH16.Add("MG09", 8);
        MH16.Add("MG10", 8);
        MH16.Add("MG11", 8);
        MH16.Add("MG12", 8);
        MH16.Add("MG13", 6);
        MH16.Add("MG14", 6);
        MH16.Add("MG15", 6);
        MH16.Add("MG16", 8);
        MH16.Add("MG17", 8);
        MH16.Add("MG18", 6);
        MH16.Add("MG19", 8);
        MH16.Add("MG20", 6);
        MH16.Add("MG21", 6);
        MH16.Add("MG22", 8);
        MH16.Add("MH11", 6);
        MH16.Add("MH12", 6);
        MH16.Add("MH13", 6);
        MH16.Add("MH14", 4);
        MH16.Add("MH15", 2);
        MH16.Add("MH16", 0);
        MH16.Add("MH17", 2);
        MH16.Add("MH01", 8);
        MH16.Add("MH02", 6);
        MH16.Add("MH03", 6);
        MH16.Add("MH04", 6);
        MH16.Add("MH05", 8);
        MH16.Add("MW01", 6);
        MH16.Add("MW02", 6);
        MH16.Add("MW03", 6);
        MH16.Add("MW04", 4);
        MH16.Add("MW05", 4);
        ExplorePrice.Add(MH16);

        // Table 5, used for every Egypt map cell whatever the start cell. ED03 is 0 and is
        // therefore explored without a task.
        Dictionary<string, int> With0 = new Dictionary<string, int>();
        With0.Add("ED01", 2);
        With0.Add("ED02", 2);
        With0.Add("ED03", 0);
        With0.Add("ED04", 2);
        With0.Add("ED05", 2);
        With0.Add("ED06", 2);
        With0.Add("ED07", 2);
        With0.Add("ED08", 2);
        With0.Add("ED09", 2);
        With0.Add("ED10", 2);
        With0.Add("ED11", 6);
        With0.Add("ED12", 10);
        With0.Add("ED13", 14);
        With0.Add("ED14", 20);
        With0.Add("EW01", 16);
        With0.Add("EW02", 12);
        With0.Add("EW03", 16);
        With0.Add("EW04", 12);
        With0.Add("EW05", 12);
        With0.Add("EW06", 12);
        With0.Add("EW07", 16);
        With0.Add("EZ01", 12);
        With0.Add("EZ02", 8);
        With0.Add("EZ03", 12);
        With0.Add("EZ04", 8);
        With0.Add("EZ05", 12);
        With0.Add("EZ06", 16);
        With0.Add("EZ07", 20);
        With0.Add("EZ08", 20);
        With0.Add("EZ09", 24);
        With0.Add("EZ10", 24);
        With0.Add("EZ11", 24);
        With0.Add("EZ12", 24);
        With0.Add("EZ13", 24);
        With0.Add("EZ14", 28);
        With0.Add("EZ15", 32);
        With0.Add("EV01", 16);
        With0.Add("EV02", 16);
        With0.Add("EV03", 12);
        With0.Add("EV04", 8);
        With0.Add("EV05", 8);
        With0.Add("EV06", 12);
        With0.Add("EV07", 12);
        With0.Add("EV08", 16);
        With0.Add("EV09", 20);
        With0.Add("EV10", 24);
        With0.Add("EV11", 24);
        With0.Add("EV12", 28);
        With0.Add("EV13", 24);
        With0.Add("EO01", 12);
        With0.Add("EO02", 16);
        With0.Add("EO03", 20);
        With0.Add("EO04", 20);
        With0.Add("EO05", 24);
        With0.Add("EO06", 28);
        With0.Add("ES01", 12);
        With0.Add("ES02", 16);
        With0.Add("ES03", 16);
        With0.Add("ES04", 16);
        ExplorePrice.Add(With0);
    }

    /// <summary>
    /// Picks a background id from the cell's landscape and land type. Every check runs in order and
    /// a later match overwrites an earlier one, so a land_* type wins over any landscape: landscape
    /// h_hills with land type land_desert gives background_desert. A null cell or landscape logs an
    /// error and falls back to background_floodplain. No match at all logs an error and returns an
    /// empty string.
    /// </summary>
    public static string GetFrescoByLand(CellContext cell)
    {
        if (cell == null)
        {
            Debug.LogError("Cell is null");
            return "background_floodplain";
        }

        if (cell.CellLandscape == null)
        {
            Debug.LogError("Landscape is null for " + cell.ID);
            return "background_floodplain";
        }

        string fresco = string.Empty;

        if (cell.CellLandscape.ID == "h_shore") fresco = "background_shore";
        if (cell.CellLandscape.ID == "h_floodplain") fresco = "background_floodplain";
        if (cell.CellLandscape.ID == "h_hills") fresco = "background_hills";
        if (cell.CellLandscape.ID == "h_highlands") fresco = "background_highlands";
        // Either the e_halfdesert land type or the h_wadi landscape gives the half-desert
        // background. The e_swamp check that follows can still overwrite it.
        if (cell.CellLandType.ID == "e_halfdesert" || cell.CellLandscape.ID == "h_wadi") fresco = "background_desert_half";
        if (cell.CellLandType.ID == "e_swamp") fresco = "background_swamp";

        if (cell.CellLandType.ID == "land_oasis") fresco = "background_oasis";
        if (cell.CellLandType.ID == "land_forest") fresco = "background_forest";
        if (cell.CellLandType.ID == "land_desert") fresco = "background_desert";
        if (cell.CellLandType.ID == "land_mountains") fresco = "background_hills";
        // Sea, pure water and river land types all share the shore background.
        if (cell.CellLandType.ID == "land_sea" || cell.CellLandType.ID == "e_purewater" || cell.CellLandType.ID == "h_river") fresco = "background_shore";
        if (cell.CellLandType.ID == "land_savannah") fresco = "background_highlands";
        
        if (string.IsNullOrEmpty(fresco))
            Debug.LogError("no fresco for " + cell.CellLandType.ID + " or for " + cell.CellLandscape.ID);
        return fresco;
    }

    /// <summary>
    /// Percent discount pair on the workersdDiscountMod key: 15 multiplies it by 0.85, and the
    /// matching remove multiplies by 1/0.85.
    /// </summary>
    public static void AddWorkersDiscountModifier(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetWorkersDiscountModifier(modifierValue);
    }

    public static void RemoveWorkersDiscountModifier(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetWorkersDiscountModifier(modifierValue);
    }

    private static void SetWorkersDiscountModifier(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("workersdDiscountMod") * modifier;
        GameContext.Current.Events["globals"].Set("workersdDiscountMod", productivity);
    }

    /// <summary>
    /// Same discount pair on WorkersFoodDiscountMod.
    /// </summary>
    public static void AddWorkersFoodDiscountModifier(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetWorkersFoodDiscountModifier(modifierValue);
    }

    public static void RemoveWorkersFoodDiscountModifier(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetWorkersFoodDiscountModifier(modifierValue);
    }

    private static void SetWorkersFoodDiscountModifier(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("WorkersFoodDiscountMod") * modifier;
        GameContext.Current.Events["globals"].Set("WorkersFoodDiscountMod", productivity);
    }

    /// <summary>
    /// Same discount pair on ImprovementCostDiscount, which GetImprovementCostText applies as a
    /// multiplier.
    /// </summary>
    public static void AddImprovementCostDiscountModifier(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetImprovementCostDiscountModifier(modifierValue);
    }

    public static void RemoveImprovementCostDiscountModifier(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetImprovementCostDiscountModifier(modifierValue);
    }

    private static void SetImprovementCostDiscountModifier(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("ImprovementCostDiscount") * modifier;
        GameContext.Current.Events["globals"].Set("ImprovementCostDiscount", productivity);
    }

    /// <summary>
    /// Same discount pair on BarracksDiscount.
    /// </summary>
    public static void AddBarracksDiscountModifier(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetBarracksDiscountModifier(modifierValue);
    }

    public static void RemoveBarracksDiscountModifier(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetBarracksDiscountModifier(modifierValue);
    }

    private static void SetBarracksDiscountModifier(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("BarracksDiscount") * modifier;
        GameContext.Current.Events["globals"].Set("BarracksDiscount", productivity);
    }

    /// <summary>
    /// Increase pair on TempleBonusModifier: 10 multiplies it by 1.1. GetImprovementBonusText
    /// applies it to temples and palaces.
    /// </summary>
    public static void AddTempleBonusModifier(float modifier)
    {
        var modifierValue = 1f + (modifier * 0.01f);
        SetTempleBonusModifier(modifierValue);
    }
    
    public static void RemoveTempleBonusModifier(float modifier)
    {
        var modifierValue = 1f / (1f + (modifier * 0.01f));
        SetTempleBonusModifier(modifierValue);
    }

    private static void SetTempleBonusModifier(float modifier)
    {
        var value = GameContext.Current.Events["globals"].Get<float>("TempleBonusModifier") * modifier;
        GameContext.Current.Events["globals"].Set("TempleBonusModifier", value);
    }

    /// <summary>
    /// Discount pair on WonderDiscount; the shared setter also refreshes running wonders.
    /// </summary>
    public static void AddWonderDiscountModifier(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetWonderDiscountModifier(modifierValue);
    }

    public static void RemoveWonderDiscountModifier(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetWonderDiscountModifier(modifierValue);
    }

    /// <summary>
    /// After storing the new factor, refreshes productivity on each cell of either map that holds a
    /// wonder in progress, so running wonders use the new discount at once. Union drops any
    /// repeated cells.
    /// </summary>
    private static void SetWonderDiscountModifier(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("WonderDiscount") * modifier;
        GameContext.Current.Events["globals"].Set("WonderDiscount", productivity);

        CellContext[] cells = GameContext.Current.City.Cells.Values.Where(x => x.HasTask(WonderInProgressTaskTemplate.TaskName)).Union(GameContext.Current.Egypt.Cells.Values.Where(x => x.HasTask(WonderInProgressTaskTemplate.TaskName))).ToArray();
        for (int i = 0; i < cells.Length; i++)
            cells[i].UpdateProductivity();
    }

    /// <summary>
    /// Raises the wonder bonus factor by a percentage. With recalc, the change also reaches every
    /// wonder task already on either map: each price value and the BonusModifier are multiplied by
    /// the same factor, so 10 turns a price of 50 into 55, and then the cell's productivity is
    /// refreshed.
    /// </summary>
    public static void AddWonderBonusModifier(float modifier, bool recalc = false)
    {
        float modifierValue = 1f + (modifier * 0.01f);
        
        if (recalc)
        {
            // Gathers wonder tasks from the cells of both maps that have at least one. A cell with
            // two wonders contributes both through SelectMany.
            var tasks = GameContext.Current.City.Cells.Values.Where(x => x.AssignedTasks.Any(task => task.IsWonder)).Union(GameContext.Current.Egypt.Cells.Values.Where(x => x.AssignedTasks.Any(task => task.IsWonder))).SelectMany(x => x.AssignedTasks.Where(task => task.IsWonder)).ToArray();
            
            for (int i = 0; i < tasks.Length; i++)
            {
                var prices = tasks[i].Prices;
                // Keys are copied first so the loop can write to Prices without enumerating it at
                // the same time.
                var keys = prices.Keys.ToArray();
                
                foreach (var key in keys)
                {
                    prices[key] *= modifierValue;
                }
                
                tasks[i].BonusModifier *= modifierValue;
                tasks[i].UpdateProductivityForCell();
            }
        }
        
        SetWonderBonusModifier(modifierValue);
    }

    /// <summary>
    /// Divides the factor out of the stored value only. Tasks scaled by a recalc add keep their
    /// scaled prices.
    /// </summary>
    public static void RemoveWonderBonusModifier(float modifier)
    {
        var modifierValue = 1f / (1f + (modifier * 0.01f));
        SetWonderBonusModifier(modifierValue);
    }

    private static void SetWonderBonusModifier(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("WonderBonus") * modifier;
        GameContext.Current.Events["globals"].Set("WonderBonus", productivity);
    }

    // Уменьшением стоимости аренды Люксов для постройки чудес
    public static void AddWonderRentDiscount(float value)
    {
        // Applies one factor twice: to the stored WonderRentDiscount and, through
        // ModifyWonderRent, to the consumption of upkeep sources already on the maps. A value of
        // 10 gives 0.9 in both places.
        GlobalsEvent.WonderRentDiscount *= 1 - 0.01f*value;
        ModifyWonderRent(1 - 0.01f*value);
    }

    /// <summary>
    /// Scales the consumption of every running wonder upkeep by value. The resource id is the part
    /// of the task name after "_upkeep_", so a name of the form a_upkeep_b gives b. The source is
    /// looked up in that resource by the task's model id, and tasks with no source are skipped.
    /// </summary>
    public static void ModifyWonderRent(float value)
    {
        var tasks = GameContext.Current.City.Cells.Values.Select(x => x.AssignedTasks).SelectMany(x => x).Union(GameContext.Current.Egypt.Cells.Values.Select(x => x.AssignedTasks).SelectMany(x => x)).Where(x => x.UpkeepForWonder).ToArray();
        string[] divStr = { "_upkeep_" };
        for (int i = 0; i < tasks.Length; i++)
        {
            // RemoveEmptyEntries drops empty parts, so index 1 exists only if the name has text on
            // both sides of the separator.
            string resourceId = tasks[i].Name.Split(divStr, StringSplitOptions.RemoveEmptyEntries)[1];
            var upkeepSource = GameContext.Current.ResourcesContext[resourceId].GetSourceById(tasks[i].ModelID());
            if (upkeepSource!=null)
                upkeepSource.Consumption *= value;
        }
    }

    // Общее увеличение стоимости аренды Люксов для постройки чудес
    public static void AddWondersRentIncrease(float value)
    {
        // Same walk as ModifyWonderRent but with an increase: 10 multiplies both the stored
        // WonderRentIncrease and each running upkeep consumption by 1.1.
        GlobalsEvent.WonderRentIncrease *= 1+0.01f*value;
        var tasks = GameContext.Current.City.Cells.Values.Select(x => x.AssignedTasks).SelectMany(x => x).Union(GameContext.Current.Egypt.Cells.Values.Select(x => x.AssignedTasks).SelectMany(x => x)).Where(x => x.UpkeepForWonder).ToArray();
        string[] divStr = { "_upkeep_" };
        for (int i = 0; i < tasks.Length; i++)
        {
            string resourceId = tasks[i].Name.Split(divStr, StringSplitOptions.RemoveEmptyEntries)[1];
            var upkeepSource = GameContext.Current.ResourcesContext[resourceId].GetSourceById(tasks[i].ModelID());
            if (upkeepSource != null)
                upkeepSource.Consumption *= 1+0.01f*value;
        }
    }

    /// <summary>
    /// Discount pair on TempleCostDiscount, using the same multiply-and-reciprocal scheme.
    /// </summary>
    public static void AddTempleCostDiscount(float modifier)
    {
        var modifierValue = 1f - (modifier * 0.01f);
        SetTempleCostDiscount(modifierValue);
    }

    public static void RemoveTempleCostDiscount(float modifier)
    {
        var modifierValue = 1f / (1f - (modifier * 0.01f));
        SetTempleCostDiscount(modifierValue);
    }

    private static void SetTempleCostDiscount(float modifier)
    {
        var productivity = GameContext.Current.Events["globals"].Get<float>("TempleCostDiscount") * modifier;
        GameContext.Current.Events["globals"].Set("TempleCostDiscount", productivity);
    }

    /// <summary>
    /// Marks a wonder as sped up and raises the extra evil-event chance by EvilEventChances
    /// percent. The id is appended even if it is already in the list, so two adds need two removes,
    /// and each remove lowers the chance once.
    /// </summary>
    public static void AddSpeedUpWonder(string wonderId)
    {
        var speedUpWonders = GameContext.Current.Events["globals"].Get<List<string>>("SpeedUpWonders");
        speedUpWonders.Add(wonderId);
        AddExtraChanceToRunEvilEvents(0.01f * CreateWonderTaskTemplate.EvilEventChances);
        GameContext.Current.Events["globals"].Set("SpeedUpWonders", speedUpWonders);
    }

    /// <summary>
    /// Lowers the chance only when the id is in the list, and List.Remove drops only one
    /// occurrence. The list is written back in both cases.
    /// </summary>
    public static void RemoveSpeedUpWonder(string wonderId)
    {
        var speedUpWonders = GameContext.Current.Events["globals"].Get<List<string>>("SpeedUpWonders");
        if (speedUpWonders.Contains(wonderId))
        {
            AddExtraChanceToRunEvilEvents(-0.01f * CreateWonderTaskTemplate.EvilEventChances);
            speedUpWonders.Remove(wonderId);
        }
        
        GameContext.Current.Events["globals"].Set("SpeedUpWonders", speedUpWonders);
    }

    // Прирост к шансу запустить Злое Событие
    public static void AddExtraChanceToRunEvilEvents(float value)
    {
        // The sum is clamped to 0..1, so adds and removes don't always cancel: starting from 0.98,
        // adding 0.05 stores 1, and removing 0.05 then leaves 0.95.
        var evilEventChance = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunEvilEvents");
        GameContext.Current.Events["globals"].Set("ExtraChanceToRunEvilEvents", Mathf.Clamp(evilEventChance + value, 0f, 1f));
    }

    /// <summary>
    /// Same clamped accumulation on a separate key, so Bastet's share is kept apart from the
    /// general extra chance.
    /// </summary>
    public static void AddExtraChanceToRunEvilEventsFromBastet(float value)
    {
        var evilEventChance = GameContext.Current.Events["globals"].Get<float>("ExtraChanceToRunEvilEventsFromBastet");
        GameContext.Current.Events["globals"].Set("ExtraChanceToRunEvilEventsFromBastet", Mathf.Clamp(evilEventChance + value, 0f, 1f));
    }

    /// <summary>
    /// Replaces the stored value instead of adding to it, after clamping to 0..1, so 1.3 is stored
    /// as 1.
    /// </summary>
    public static void SetExtraChanceToRunFire(float value)
    {
        GameContext.Current.Events["globals"].Set("ExtraChanceToRunFire", Mathf.Clamp(value, 0f, 1f));
    }

    /// <summary>
    /// Replaces the stored corruption chance, clamped the same way as the fire chance.
    /// </summary>
    public static void SetExtraChanceToRunCorruption(float value)
    {
        GameContext.Current.Events["globals"].Set("ExtraChanceToRunCorruption", Mathf.Clamp(value, 0f, 1f));
    }

    /// <summary>
    /// Increase pair on TradeModifier: 20 multiplies it by 1.2, and the matching remove multiplies
    /// by 1/1.2.
    /// </summary>
    public static void AddTradeModifier(float modifier)
    {
        var modifierValue = 1f + (modifier * 0.01f);
        SetTradeModifier(modifierValue);
    }

    public static void RemoveTradeModifier(float modifier)
    {
        var modifierValue = 1f / (1f + (modifier * 0.01f));
        SetTradeModifier(modifierValue);
    }

    /// <summary>
    /// Stores the new trade factor and refreshes every cell on either map that has a society, so
    /// their productivity reflects it at once.
    /// </summary>
    private static void SetTradeModifier(float modifier)
    {
        var value = GameContext.Current.Events["globals"].Get<float>("TradeModifier") * modifier;
        GameContext.Current.Events["globals"].Set("TradeModifier", value);

        CellContext[] cells = GameContext.Current.City.Cells.Values.Where(x => x.HasSociety).Union(GameContext.Current.Egypt.Cells.Values.Where(x => x.HasSociety)).ToArray();
        for (int i = 0; i < cells.Length; i++)
            cells[i].UpdateProductivity();
    }

    /// <summary>
    /// Read from the cached Globals event field, while SetTradeModifier writes through the
    /// "TradeModifier" key.
    /// </summary>
    public static float TradeModifier
    {
        get
        {
            return GlobalsEvent.TradeModifier;
        }
    }

    public static void AddTaxesModifier(float modifier)
    {
        var modifierValue = 1f + (modifier * 0.01f);
        SetTaxesModifier(modifierValue);
    }

    public static void RemoveTaxesModifier(float modifier)
    {
        var modifierValue = 1f / (1f + (modifier * 0.01f));
        SetTaxesModifier(modifierValue);
    }

    /// <summary>
    /// Stores the taxes factor, then notifies the tasks of every society except those with
    /// Independent control.
    /// </summary>
    private static void SetTaxesModifier(float modifier)
    {
        var value = GameContext.Current.Events["globals"].Get<float>("TaxesModifier") * modifier;
        GameContext.Current.Events["globals"].Set("TaxesModifier", value);

        foreach (SocietyContext society in GameContext.Current.Societies.Values)
        {
            if (society.ControlType == SocietyControlType.Independent)
                continue;
            society.NotifySocietyTasks();
        }
    }

    public static float TaxesModifier
    {
        get
        {
            return GlobalsEvent.TaxesModifier;
        }
    }

    public static void AddTributeModifier(float modifier)
    {
        var modifierValue = 1f + (modifier * 0.01f);
        SetTributeModifier(modifierValue);
    }

    public static void RemoveTributeModifier(float modifier)
    {
        var modifierValue = 1f / (1f + (modifier * 0.01f));
        SetTributeModifier(modifierValue);
    }

    /// <summary>
    /// Only stores the factor. Unlike the trade and taxes setters, nothing is refreshed here.
    /// </summary>
    private static void SetTributeModifier(float modifier)
    {
        var value = GameContext.Current.Events["globals"].Get<float>("TributeModifier") * modifier;
        GameContext.Current.Events["globals"].Set("TributeModifier", value);
    }

    public static float TributeModifier
    {
        get { return GameContext.Current.Events["globals"].Get<float>("TributeModifier"); }
    }
    
    /// <summary>
    /// Increase pair on the population increment: 25 multiplies the factor by 1.25, and
    /// EgyptPopulationIncrement scales with it.
    /// </summary>
    public static void AddPopulationIncrementModifier(float modifier)
    {
        var modifierValue = 1f + (modifier * 0.01f);
        SetPopulationIncrementModifier(modifierValue);
    }
    
    public static void RemovePopulationIncrementModifier(float modifier)
    {
        var modifierValue = 1f / (1f + (modifier * 0.01f));
        SetPopulationIncrementModifier(modifierValue);
    }
    
    private static void SetPopulationIncrementModifier(float modifier)
    {
        var value = GameContext.Current.Events["globals"].Get<float>("PopulationIncrementModifier") * modifier;
        GameContext.Current.Events["globals"].Set("PopulationIncrementModifier", value);
    }
    
    public static float PopulationIncrementModifier
    {
        get { return GameContext.Current.Events["globals"].Get<float>("PopulationIncrementModifier"); }
    }

    /// <summary>
    /// Adds a production source of size bonus for the event to the named resource. Unlike
    /// AddAbsoluteResourceConsumption, it doesn't look for an existing source first; it adds
    /// whatever SourceContext.Create returns. It then notifies the source's subscribers and re-runs
    /// the dependent event checks.
    /// </summary>
    public static void AbsolutBonusSet(GameEvent ev, string resourceName, float bonus, string sourceName = "events")
    {
        SourceContext source = SourceContext.Create(ev, sourceName);
        source.Production = bonus;

        GameContext.Current.ResourcesContext[resourceName].AddSource(source);
        source.NotifySubscribers();
        OnResourceChanged(resourceName);
    }

    /// <summary>
    /// Builds up consumption on the event's source for that resource, found by its ModelID, and
    /// creates a source only when none exists. Two calls of 3 give a consumption of 6 on one
    /// source.
    /// </summary>
    public static void AddAbsoluteResourceConsumption(GameEvent ev, string resourceName, float bonus, string sourceName)
    {
        SourceContext source =
            GameContext.Current.ResourcesContext[resourceName].GetSourceById(ev.ModelID);
        if (source == null)
        {
            source = SourceContext.Create(ev, sourceName);
            GameContext.Current.ResourcesContext[resourceName].AddSource(source);
        }

        source.Consumption += bonus;
        source.NotifySubscribers();
        OnResourceChanged(resourceName);
    }

    /// <summary>
    /// Adds a source that carries a global production buff instead of flat production. It then
    /// notifies the whole game context and tells the resource its dependencies changed, before the
    /// event checks run.
    /// </summary>
    public static void EventModBonusSet(GameEvent ev, string resourceName, float bonus, string sourceName = "events")
    {
        SourceContext source = SourceContext.Create(ev, sourceName);
        source.GlobalProdBuff = bonus;
        GameContext.Current.ResourcesContext[resourceName].AddSource(source);
        GameContext.Current.NotifySubscribers();
        GameContext.Current.ResourcesContext[resourceName].OnDependencyChanded();
        OnResourceChanged(resourceName);
    }

    /// <summary>
    /// Calls RemoveSource with the event, then re-runs the same dependent event checks.
    /// </summary>
    public static void EventModifierBonusRemove(GameEvent ev, string resourceId)
    {
        GameContext.Current.ResourcesContext[resourceId].RemoveSource(ev);
        OnResourceChanged(resourceId);
    }

    /// <summary>
    /// Only authority and food have dependent events: authority changes update LackOfMaat, and food
    /// changes update GeneralStarving. Any other id does nothing.
    /// </summary>
    private static void OnResourceChanged(string resourceId)
    {
        if (resourceId == "authority")
        {
            GameContext.Current.Events["LackOfMaat"].Update();
        }

        if (resourceId == "food")
        {
            GameContext.Current.Events["GeneralStarving"].Update();
        }
    }

    /// <summary>
    /// Adds the same flat buff to the named resource's productivity on each listed cell.
    /// </summary>
    public static void SetBonusToCells(List<CellContext> cells, string resourceName, float buff)
    {
        foreach (var cell in cells)
        {
            cell.CellResources[resourceName].Productivity += buff;
        }
    }

    /// <summary>
    /// Subtracts the buff from each cell but skips cells whose productivity is exactly 0. A cell at
    /// 1 with a buff of 3 still ends at −2.
    /// </summary>
    public static void RemoveBonusToCells(List<CellContext> cells, string resourceName, float buff)
    {
        foreach (var cell in cells)
        {
            if (cell.CellResources[resourceName].Productivity == 0) continue;
                cell.CellResources[resourceName].Productivity -= buff;
        }
    }

    /// <summary>
    /// Per-cell buffs: buff[i] goes to the i-th cell in list order, so buff needs at least as many
    /// entries as there are cells.
    /// </summary>
    public static void SetBonusToCells(List<CellContext> cells, string resourceName, List<float> buff)
    {
        int i = 0;
        foreach (var cell in cells)
        {
            cell.CellResources[resourceName].Productivity += buff[i];
            i += 1;
        }
    }

    /// <summary>
    /// i starts at −1 and is raised before the zero check. A skipped cell therefore still uses up
    /// its index, and later cells keep their matching buff entries.
    /// </summary>
    public static void RemoveBonusToCells(List<CellContext> cells, string resourceName, List<float> buff)
    {
        int i = -1;
        foreach (var cell in cells)
        {
            i += 1;
            if (cell.CellResources[resourceName].Productivity == 0) continue;
            cell.CellResources[resourceName].Productivity -= buff[i];
        }
    }

    /// <summary>
    /// Both thresholds are strict, so 33 and 67 give yellow. With biggerIsBetter false the colours
    /// swap: 20 gives green and 80 gives red.
    /// </summary>
    public static string GetColorByValue(float value, bool biggerIsBetter = true)
    {
        if (value < 33)
        {
            return biggerIsBetter ? "red" : "green";
        }
        if (value > 67)
        {
            return biggerIsBetter ? "green" : "red";
        }

        return "yellow";
    }

    /// <summary>
    /// Keeps only cells that match both the landscape id and the land type id.
    /// </summary>
    public static List<CellContext> FindAllCellsWithLandAndLandscapeType(MapContext map, string LandType, string LandscapeType)
    {
        return (from x in map.Cells.Values where x.CellLandscape.ID == LandscapeType && x.CellLandType.ID == LandType select x).ToList();
    }

    /// <summary>
    /// True when no task assigned to the cell has that name, which includes a cell with no tasks.
    /// </summary>
    public static bool HasNoTask(MapContext map, string cellID, string taskId)
    {
        return map.Cells[cellID].AssignedTasks.All(task => task.Name != taskId);
    }

    /// <summary>
    /// Egypt map cells grouped by people. The four lists share no cell, and the EW cells are in
    /// none of them.
    /// </summary>
    private static List<string> _egyptiansCells = new List<string>() {
        "ED01", "ED02", "ED03", "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10"
    };

    private static List<string> _libyansCells = new List<string>() {
        "EZ01", "EZ02", "EZ03", "EZ04", "EZ05", "EZ06", "EZ07", "EZ08", "EZ09", "EZ10",
        "EO01", "EO02", "EO03", "EO04"
    };

    private static List<string> _asiansCells = new List<string>() {
        "EV01", "EV02", "EV03", "EV04", "EV05", "EV06", "EV07",
        "ES01", "ES02", "ES03", "ES04"
    };

    private static List<string> _nubianCells = new List<string>() {
        "ED11", "ED12", "ED13", "ED14",
        "EO05", "EO06",
        "EZ11", "EZ12", "EZ13", "EZ14", "EZ15",
        "EV08", "EV09", "EV10", "EV11", "EV12", "EV13"
    };

    /// <summary>
    /// Membership test on the Nubian list only.
    /// </summary>
    public static bool IsNubiansCell(string cellId)
    {
        return _nubianCells.Contains(cellId);
    }

    /// <summary>
    /// Checks the lists in a fixed order. A cell in none of them, such as an EW cell, logs an error
    /// and falls back to egyptians.
    /// </summary>
    public static string GetSocietyTemplateIdAtEgyptMap(string cellId)
    {   
        if (_egyptiansCells.Any((c) => c == cellId))
            return "egyptians";
        if (_libyansCells.Any((c) => c == cellId))
            return "libyan";
        if (_asiansCells.Any((c) => c == cellId))
            return "asian";
        if (_nubianCells.Any((c) => c == cellId))
            return "nubian";
        Debug.LogError("Failed to find race for cell " + cellId);
        return "egyptians";
    }
    
    /// <summary>
    /// On the Egypt map a cell gets exactly one activity: farming on floodplain, oasis or forest
    /// landscape, otherwise cattle breeding. On the city map, farming is added when the cell is
    /// floodplain or oasis or a neighbour is floodplain. One more activity is then chosen by
    /// priority: fishing near a river, gathering near shore or floodplain, cattle breeding on
    /// mountains, savannah or desert, and hunting otherwise. A floodplain city cell next to a river
    /// gets farming and fishing.
    /// </summary>
    public static List<string> GetCellSocialActivities(CellContext cell, bool egyptMap)
    {
        List<string> result = new List<string>();
        MapContext map = egyptMap ? GameContext.Current.Egypt : GameContext.Current.City;
        if (egyptMap)
        {
            if (cell.CellLandscape.ID == "h_floodplain" || cell.CellLandscape.ID == "landscape_oasis" || cell.CellLandscape.ID == "landscape_forest")
            {
                result.Add("farming");
                return result;
            }
            result.Add("cattle_breeding");
            return result;
        }        
        // Neighbours come from GetConnectedCells at depth 1 and are looked up on the city map.
        var neighborCells = GameContext.Current.GetConnectedCells(cell.ID, 1).Select(x => map.Cells[x.Key]).ToList();
        if (cell.CellLandscape.ID == "h_floodplain" || cell.CellLandscape.ID == "landscape_oasis" || neighborCells.Any((c) => c.CellLandscape.ID == "h_floodplain")) {
            result.Add("farming");
        }
        if (!egyptMap)
        {
            if (cell.CellLandscape.ID == "h_river" || neighborCells.Any((c) => c.CellLandscape.ID == "h_river"))
            {
                result.Add("fishing");
            } else if (cell.CellLandscape.ID == "h_shore" || cell.CellLandscape.ID == "h_floodplain" || neighborCells.Any((c) => c.CellLandscape.ID == "h_shore") || neighborCells.Any((c) => c.CellLandscape.ID == "h_floodplain"))
            {
                result.Add("gathering");
            } else if (cell.CellLandscape.ID == "landscape_mountains" || cell.CellLandscape.ID == "landscape_savannah" || cell.CellLandscape.ID == "landscape_desert")
            {
                result.Add("cattle_breeding");
            } else
            {
                result.Add("hunting");
            }
        }

        return result;
    }

    /// <summary>
    /// Collects the city cells that have at least one task named in types. The break stops at the
    /// first match, so a cell with several matching tasks is added once.
    /// </summary>
    public static CellContext GetRandomCellWithAnyBuild(string[] types)
    {
        List<CellContext> matchingCells = new List<CellContext>();
        foreach (var pair in GameContext.Current.City.Cells)
        {
            foreach(string type in types)
            if (pair.Value.AssignedTasks.Any(x => x.Name == type))
            {
                matchingCells.Add(pair.Value);
                break;
            }
        }
        // Random(0, 0) returns 0 and matchingCells[0] then throws when no city cell has any of these tasks.
        return matchingCells[Random(0, matchingCells.Count)];
    }

    /// <summary>
    /// Same selection as GetRandomCellWithAnyBuild, returned as a whole list, which is empty when
    /// no cell matches.
    /// </summary>
    public static List<CellContext> GetListCellWithAnyBuild(string[] types)
    {
        List<CellContext> matchingCells = new List<CellContext>();
        foreach (var pair in GameContext.Current.City.Cells)
        {
            foreach (string type in types)
                if (pair.Value.AssignedTasks.Any(x => x.Name == type))
                {
                    matchingCells.Add(pair.Value);
                    break;
                }
        }
        return matchingCells;
    }

    /// <summary>
    /// Requires every type, so a cell missing any one of them is skipped, and an empty types array
    /// matches every city cell. With no match the list is empty and indexing it throws, as in
    /// GetRandomCellWithAnyBuild.
    /// </summary>
    public static CellContext GetRandomCellWithBuild(string[] types)
    {
        List<CellContext> matchingCells = new List<CellContext>();
        foreach (var pair in GameContext.Current.City.Cells)
        {
            bool missesType = false;
            foreach (string type in types)
            {
                if (!pair.Value.AssignedTasks.Any(x => x.Name == type)) missesType = true;
            }
            if (!missesType)
                matchingCells.Add(pair.Value);
        }
        return matchingCells[Random(0, matchingCells.Count)];
    }

    /// <summary>
    /// получить строение находящееся под верхним строением клетки
    /// </summary>
    public static CellTaskContext GetUnderTopBuild(CellContext cell)
    {
        // Layers stack as houses, then a workshop or jewellery workshop, then a palace or temple.
        // A cell topped by a palace or temple returns its workshop, and a workshop cell returns
        // its houses. FirstOrDefault gives null when that lower layer is missing, and any other
        // cell also gets null.
        CellTaskContext ret = null;
        if (cell.AssignedTasks.FirstOrDefault(task => task.Name == "palace" || task.Name == "temple") != null)
            return cell.AssignedTasks.FirstOrDefault(task => task.Name == "workshop" || task.Name == "jewellery_workshop");
        if (cell.AssignedTasks.FirstOrDefault(task => task.Name == "workshop" || task.Name == "jewellery_workshop") != null)
            return cell.AssignedTasks.FirstOrDefault(task => task.Name == "houses");
        return ret;
    }

    /// <summary>
    /// Matches ids that start with EZ or EO, ignoring case.
    /// </summary>
    public static bool EgyptCellAtLeftShore(string cellId)
    {
        return cellId.StartsWith("EZ", StringComparison.OrdinalIgnoreCase) || cellId.StartsWith("EO", StringComparison.OrdinalIgnoreCase);
    }

    #region ResourcesString

    /// <summary>
    /// Each resource gets its own "+value icon" pair, separated by spaces, and the whole line fills
    /// the per-worker income tooltip. A value of 2.46 with two resources gives "+2.5" twice. "0.#"
    /// drops a zero decimal, so 3 prints as 3.
    /// </summary>
    public static string GetIncomePerTurnString(float value, params string[] resourceIds)
    {
        StringBuilder builder = new StringBuilder();

        for (var i = 0; i < resourceIds.Length; i++)
        {
            if (i > 0) builder.Append(" ");
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(string.Format("+{0} {1}", value.ToString("0.#"), resourceName));
        }
        return LocalizationManager.Get("tooltip_income_perworker_text", builder.ToString());
    }

    /// <summary>
    /// One resource with a whole-number percent.
    /// </summary>
    public static string GetIncomePercentPerTurnString(int value, string resourceId)
    {
        StringBuilder builder = new StringBuilder();
        string resourceName = GetResourceIconString(resourceId);
        builder.Append(string.Format("+{0}% {1}", value, resourceName));
        return LocalizationManager.Get("tooltip_income_perworker_text", builder.ToString());
    }

    /// <summary>
    /// Sorts the ids with ResourceOrder, then writes one percent figure followed by all the icons
    /// with no spaces between them. The value uses default float formatting, not "0.#".
    /// </summary>
    public static string GetIncomePercentPerTurnString(float value, string[] resourceIds)
    {
        resourceIds = resourceIds.OrderBy(r => r, new ResourceOrder()).ToArray();

        StringBuilder builder = new StringBuilder();
        builder.Append(string.Format("+{0}% ", value));

        for (var i = 0; i < resourceIds.Length; i++)
        {
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(resourceName);
        }

        return LocalizationManager.Get("tooltip_income_perworker_text", builder.ToString());
    }

    /// <summary>
    /// Sorts by ResourceOrder before formatting. Each entry carries its own amount, unlike the
    /// params overload, which repeats one value.
    /// </summary>
    public static string GetIncomePerTurnString(Dictionary<string, float> resources)
    {
        StringBuilder result = new StringBuilder();

        resources = resources.OrderBy(r => r.Key, new ResourceOrder()).ToDictionary(k => k.Key, v => v.Value);

        var i = 0;
        foreach (var kvp in resources)
        {
            if (i > 0)
            {
                result.Append(" ");
            }

            string resourceName = GetResourceIconString(kvp.Key);
            result.Append(string.Format("+{0} {1}", kvp.Value.ToString("0.#"), resourceName));
            i++;
        }
        return LocalizationManager.Get("tooltip_income_perworker_text", result.ToString());
    }

    /// <summary>
    /// Same layout as the per-turn string, but wrapped in the one-time income text.
    /// </summary>
    public static string GetIncomeOneTimeString(float value, params string[] resourceIds)
    {
        StringBuilder builder = new StringBuilder();

        for (var i = 0; i < resourceIds.Length; i++)
        {
            if (i > 0) builder.Append(" ");
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(string.Format("+{0} {1}", value.ToString("0.#"), resourceName));
        }
        return LocalizationManager.Get("tooltip_onetime_income_text", builder.ToString());
    }

    /// <summary>
    /// The string value is inserted as given, with no number formatting.
    /// </summary>
    public static string GetIncomeOneTimeString(string value, params string[] resourceIds)
    {
        StringBuilder builder = new StringBuilder();

        for (var i = 0; i < resourceIds.Length; i++)
        {
            if (i > 0) builder.Append(" ");
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(string.Format("+{0} {1}", value, resourceName));
        }
        return LocalizationManager.Get("tooltip_onetime_income_text", builder.ToString());
    }

    /// <summary>
    /// Same layout, wrapped in the text for a one-time income that depends on success.
    /// </summary>
    public static string GetIncomeOneTimeIfSuccessString(float value, params string[] resourceIds)
    {
        StringBuilder builder = new StringBuilder();

        for (var i = 0; i < resourceIds.Length; i++)
        {
            if (i > 0) builder.Append(" ");
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(string.Format("+{0} {1}", value.ToString("0.#"), resourceName));
        }
        return LocalizationManager.Get("tooltip_onetime_income_if_success_text", builder.ToString());
    }

    /// <summary>
    /// Expenses use a minus sign and default float formatting, so 2.25 prints in full.
    /// </summary>
    public static string GetExpensesOneTimeString(float value, params string[] resourceIds)
    {
        StringBuilder builder = new StringBuilder();

        for (var i = 0; i < resourceIds.Length; i++)
        {
            if (i > 0) builder.Append(" ");
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(string.Format("-{0} {1}", value.ToString(), resourceName));
        }
        return LocalizationManager.Get("tooltip_onetime_expenses_text", builder.ToString());
    }

    /// <summary>
    /// Same minus-sign layout, wrapped in the per-worker expenses text.
    /// </summary>
    public static string GetExpensesPerWorkerString(float value, params string[] resourceIds)
    {
        StringBuilder builder = new StringBuilder();

        for (var i = 0; i < resourceIds.Length; i++)
        {
            if (i > 0) builder.Append(" ");
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(string.Format("-{0} {1}", value.ToString(), resourceName));
        }
        return LocalizationManager.Get("tooltip_expenses_perworker_text", builder.ToString());
    }

    public static string GetExpensesPerTurnString(float value, string resourceId)
    {
        StringBuilder builder = new StringBuilder();
        string resourceName = GetResourceIconString(resourceId);
        builder.Append(string.Format("-{0} {1}", value.ToString(), resourceName));
        return LocalizationManager.Get("tooltip_expenses_perturn_text", builder.ToString());
    }

    /// <summary>
    /// percent only changes the suffix after the number. The icons follow in ResourceOrder with no
    /// separator.
    /// </summary>
    public static string GetExpensesPerTurnString(float value, string[] resourceIds, bool percent)
    {
        resourceIds = resourceIds.OrderBy(r => r, new ResourceOrder()).ToArray();

        StringBuilder builder = new StringBuilder();

        if (percent)
        {
            builder.Append(string.Format("-{0}% ", value.ToString()));
        }
        else
        {
            builder.Append(string.Format("-{0} ", value.ToString()));
        }

        for (var i = 0; i < resourceIds.Length; i++)
        {
            string resourceName = GetResourceIconString(resourceIds[i]);
            builder.Append(resourceName);
        }
        return LocalizationManager.Get("tooltip_expenses_perturn_text", builder.ToString());
    }

    public static string GetExpensesAllResources(float value)
    {
        return LocalizationManager.Get("tooltip_expenses_all_resourcec_text", value.ToString());
    }

    /// <summary>
    /// The sign comes from the value and the digits from its absolute value, so zero gets "+" and
    /// −0.04 prints as "-0" with the default format.
    /// </summary>
    public static string GetSignedValueString(float value, string valueFormat = "0.#")
    {
        return string.Format("{0}{1}", value < 0 ? "-" : "+", Mathf.Abs(value).ToString(valueFormat));
    }

    /// <summary>
    /// Zero gives an empty string instead of a localized line.
    /// </summary>
    public static string GetWorkersLostString(int amount)
    {
        if (amount == 0)
            return string.Empty;
        return LocalizationManager.Get("tooltip_workers_lost_text", amount);
    }

    /// <summary>
    /// Starts with a space and puts each icon after its own space: 1.5 with two ids gives " +1.5"
    /// followed by both icons.
    /// </summary>
    public static string GetResourcesBonus(float resource, params string[] resourceIds)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat(" +{0}", resource.ToString("0.#"));

        foreach (string resourceId in resourceIds)
        {
            builder.AppendFormat(" {0}", GetResourceIconString(resourceId));
        }

        return builder.ToString();
    }

    /// <summary>
    /// Turns left is the task's Complexity minus its Progress.
    /// </summary>
    public static string GetTurnsLeftString(CellTaskContext ctx)
    {
        return LocalizationManager.Get("turns_left_text", ctx.Complexity - ctx.Progress);
    }

    public static string GetTurnsLeftString(int turnsLeft)
    {
        return LocalizationManager.Get("turns_left_text", turnsLeft);
    }

    public static string GetNotificationTurnsLeftString(int turnsLeft)
    {
        return LocalizationManager.Get("turns_left_notification_text", turnsLeft);
    }

    /// <summary>
    /// color is passed to the localized text as its first argument, ahead of the turn count.
    /// </summary>
    public static string GetTurnsOverString(CellTaskContext ctx, string color = "yellow")
    {
        return LocalizationManager.Get("turns_over_text", color, ctx.Complexity - ctx.Progress);
    }

    public static string GetTurnsOverString(int turnsLeft, string color = "yellow")
    {
        return LocalizationManager.Get("turns_over_text", color, turnsLeft);
    }

    /// <summary>
    /// A known resource becomes an icon tag with its mapped icon id; anything else is localized as
    /// plain text.
    /// </summary>
    private static string GetResourceIconString(string resourceId)
    {
        if (Consts.Resource.ResourceToIcon.ContainsKey(resourceId))
        {
            return string.Format("<icon={0}/>", Consts.Resource.ResourceToIcon[resourceId]);
        }
        return LocalizationManager.Get(resourceId);
    }
    #endregion ResourcesString

    /// <summary>
    /// Base 0.9 plus 0.05 per worker, reduced by 10% per threat level, then shifted by the task's
    /// modifier minus 1. Example: 4 workers, threat 2 and modifier 1 give (0.2 + 0.9) × 0.8 = 0.88.
    /// Nothing clamps the result, so 10 workers at threat 0 give 1.4.
    /// </summary>
    public static float GetExpeditionChance(CellContext cell, CellTask task)
    {
        return (cell.WorkersCount * 0.05f + 0.9f) * (1 - cell.ThreatLevel * 0.1f) + (task.ExpeditionModifier - 1);
    }

    /// <summary>
    /// Grows linearly with the level: level 3 costs 15.
    /// </summary>
    public static float GetResourceDevelopmentCost(CellTask task)
    {
        return 5f * task.DevelopmentLevel;
    }
    
    /// <summary>
    /// Thresholds are checked from the latest turn down, and the first match wins: turn 100 gives
    /// 600000 and turn 200 gives 930000. The total falls between some bands, e.g. from 930000 to
    /// 830000 at turn 201.
    /// </summary>
    public static int TotalEgyptPopulation
    {
        get
        {
            var turn = GameContext.Current.Turn;
            if (turn >= 382)
                return 1420000;
            if (turn >= 289)
                return 1640000;
            if (turn >= 201)
                return 830000;
            if (turn >= 151)
                return 930000;
            if (turn >= 76)
                return 600000;
            return 650000;
        }
    }

    /// <summary>
    /// Uses the same turn bands as TotalEgyptPopulation. In the positive bands the result is scaled
    /// directly by PopulationIncrementModifier. In the negative bands the modifier's extra share is
    /// added back: at turn 300 a modifier of 1 gives −4000, and 1.25 gives −4000 + (5000 − 4000) =
    /// −3000, so a larger modifier shrinks the decline.
    /// </summary>
    public static float EgyptPopulationIncrement
    {
        get
        {
            var turn = GameContext.Current.Turn;
            if (turn >= 382)
                return 2000 * PopulationIncrementModifier;
            if (turn >= 289)
                return -4000 + ((4000f * PopulationIncrementModifier) - 4000);
            if (turn >= 201)
                return 6530 * PopulationIncrementModifier;
            if (turn >= 151)
                return -2040 + ((2040f * PopulationIncrementModifier)- 2040);
            if (turn >= 76)
                return 4460 * PopulationIncrementModifier;
            return -670 + ((670f * PopulationIncrementModifier) - 670);
        }
    }

    /// <summary>
    /// Groups Egypt cells into regions. The population methods split a region's share evenly over
    /// the length of its array, so adding a cell to a region lowers every other cell's share. EW
    /// cells belong to no region.
    /// </summary>
    public static readonly Dictionary<string, string[]> EgyptRegions = new Dictionary<string, string[]>() {
        { "egypt_delta", new [] { "ED01", "ED02", "ED03"}},
        { "egypt_valley", new [] { "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10"}},
        { "egypt_savannah", new [] { "EZ01", "EZ02", "EV04", "EV05", "EV06", "EV07", "EV08", "EV09" }},
        { "egypt_desert", new [] {"EZ03", "EZ04", "EZ05", "EZ06", "EZ07", "EZ08", "EZ09", "EZ10" }},
        { "egypt_oasis", new [] { "EO01", "EO02", "EO03", "EO04" }},
        { "nubia_green", new [] { "ED11", "ED12", "ED13", "ED14"}},
        { "nubia_savannah", new [] { "EV11", "EV13"}},
        { "nubia_desert", new [] { "EZ11", "EZ12", "EZ13", "EZ14", "EZ15", "EV10", "EV12" }},
        { "nubia_oasis", new [] { "EO05", "EO06" }},
        { "asia_green", new [] { "EV01" }},
        { "asia_savannah", new [] { "EV03", "EV02", "ES01", "ES02", "ES03", "ES04" } }
    };

    /// <summary>
    /// Share of TotalEgyptPopulation, or of its increment, for each region and turn band. Index 1
    /// is used below turn 76, then 2 from turn 76, 3 from 151, 4 from 201, 5 from 289 and 6 from
    /// 382, so every array needs seven entries.
    /// </summary>
    public static readonly Dictionary<string, float[]> EgyptRegionPopulations = new Dictionary<string, float[]>
    {
        {"egypt_delta", new [] {0.23f,0.23f,0.25f, 0.28f, 0.31f, 0.34f, 0.38f}},
        {"egypt_valley", new [] {0.7f,0.7f,0.7f, 0.68f, 0.66f, 0.64f, 0.6f}},
        {"egypt_savannah", new [] {0.12f,0.12f,0.08f, 0.06f, 0.04f, 0.024f, 0.024f}},
        {"egypt_desert", new [] {0.03f,0.03f,0.019f, 0.014f, 0.005f, 0.002f, 0.002f}},
        {"egypt_oasis", new [] {0.06f,0.06f,0.066f, 0.066f, 0.066f, 0.072f, 0.072f}},
        {"nubia_green", new [] {0.3f,0.3f,0.3f, 0.2f, 0.15f, 0.2f, 0.3f}},
        {"nubia_savannah", new [] {0.016f,0.016f,0.01f, 0.008f, 0.006f, 0.008f, 0.008f}},
        {"nubia_desert", new [] {0.03f,0.03f,0.02f , 0.015f, 0.01f, 0.006f, 0.006f}},
        {"nubia_oasis", new [] {0.025f,0.025f,0.028f, 0.028f, 0.028f, 0.035f, 0.035f}},
        {"asia_green", new [] {0.07f,0.07f,0.08f, 0.09f, 0.1f, 0.11f, 0.12f}},
        {"asia_savannah", new [] {0.052f,0.052f,0.036f, 0.024f, 0.016f, 0.01f, 0.01f}}
    };

    /// <summary>
    /// First throws InvalidOperationException for a cell in no region, so callers must filter out
    /// the EW cells first, as the population methods do.
    /// </summary>
    public static string GetEgyptRegion(string cellId)
    {
        return EgyptRegions.First(x => x.Value.Any(y => y == cellId)).Key;
    }

    /// <summary>
    /// Per-cell multiplier applied on top of the even split; cells not listed get 1.
    /// </summary>
    private static float GetAdditionalPopulationModifier(string cellId)
    {
        switch (cellId)
        {
            case "EZ01": case "EZ02": case "EV03": case "EV04": return 1.20f;
            case "EV02": return 1.70f;
            case "EV05": case "EV07": case "EV08": case "EV09": case "EV11": case "EV13": case "ES02": return 2.00f;
            case "EV12": case "EV10": return 0.33f;
            case "ED11": case "ED12": case "ED13": case "ED14": return 0.5f;
        }

        return 1.00f;
    }

    /// <summary>
    /// An empty id, or one missing from Regions, logs an error and returns an empty string instead
    /// of throwing.
    /// </summary>
    public static string GetRegionName(string cellId)
    {
        if (string.IsNullOrEmpty(cellId))
        {
            Debug.LogError("Failed to find region name, cell id is empty");
            return string.Empty;
        }

        if (!GameContext.Current.Regions.ContainsKey(cellId))
        {
            Debug.LogError("Failed to find region name for " + cellId);
            return string.Empty;
        }
        return LocalizationManager.Get(GameContext.Current.Regions[cellId].Title);
    }

    /// <summary>
    /// EW cells have no population. For any other cell, the region's share for the current turn
    /// band is multiplied by the total and by the cell multiplier, split evenly over the region's
    /// cells, and randomised by ±20%. Example for ED01 at turn 100: 0.25 × 600000 × 1 = 150000,
    /// divided over 3 delta cells gives 50000, and Random(40000, 60000) returns 40000 to 59999.
    /// </summary>
    public static int GetRegionPopulation(string cellId)
    {
        if (cellId == "EW01" || cellId == "EW02" ||
            cellId == "EW03" || cellId == "EW04" ||
            cellId == "EW05" || cellId == "EW06" ||
            cellId == "EW07")
            return 0;
        string group = GetEgyptRegion(cellId);
        float[] population = EgyptRegionPopulations[group];
        float teancoef = population[1];
        int turn = GameContext.Current.Turn; 
        if (turn >= 382)
            teancoef = population[6];
        else if (turn >= 289)
            teancoef = population[5];
        else if (turn >= 201)
            teancoef = population[4];
        else if (turn >= 151)
            teancoef = population[3];
        else if (turn >= 76)
            teancoef = population[2];
        // FloorToInt truncates the region total before the integer division, and that division
        // also drops the remainder.
        int wholeAmount = Mathf.FloorToInt((teancoef * TotalEgyptPopulation) * GetAdditionalPopulationModifier(cellId));
        int cellsCount = EgyptRegions[group].Length;
        int eachCell = wholeAmount / cellsCount;
        return Random(Mathf.FloorToInt(0.8f * eachCell), Mathf.FloorToInt(1.2f * eachCell));
    }

    /// <summary>
    /// Same band and split as GetRegionPopulation, but applied to the increment, with no randomness
    /// and no rounding. ED01 at turn 100 with a modifier of 1 gets 0.25 × 4460 / 3 ≈ 371.67. In
    /// negative bands the result is negative.
    /// </summary>
    public static float GetRegionPopulationIncrement(string cellId)
    {
        if (cellId == "EW01" || cellId == "EW02" ||
            cellId == "EW03" || cellId == "EW04" ||
            cellId == "EW05" || cellId == "EW06" ||
            cellId == "EW07")
            return 0;
        string group = GetEgyptRegion(cellId);
        float[] population = EgyptRegionPopulations[group];
        float teancoef = population[1];
        int turn = GameContext.Current.Turn;
        if (turn >= 382)
            teancoef = population[6];
        else if (turn >= 289)
            teancoef = population[5];
        else if (turn >= 201)
            teancoef = population[4];
        else if (turn >= 151)
            teancoef = population[3];
        else if (turn >= 76)
            teancoef = population[2];
        float wholeAmount = (teancoef * EgyptPopulationIncrement) * GetAdditionalPopulationModifier(cellId);
        float cellsCount = EgyptRegions[group].Length;
        float eachCell = wholeAmount / cellsCount;
        return eachCell;
    }

    /// <summary>
    /// The land type is checked first, and only land_floodplain_lower has its own animation. After
    /// that the landscape decides, with idleness for anything not listed.
    /// </summary>
    public static string GetWorkerAnimationAtEgyptMap(CellContext cell)
    {
        switch (cell.CellLandType.ID)
        {
            case "land_floodplain_lower": return "work_man_pulling";
        }

        switch (cell.CellLandscape.ID)
        {
            case "landscape_mountains":
            case "landscape_savannah":
            case "landscape_desert": return "work_man_breeding";
            case "landscape_sea": return "work_man_fishing";
            case "h_floodplain":
            case "landscape_oasis": return "work_man_harvest";
            case "landscape_forest": return "work_man_clearance";
        }

        return "work_man_idleness";
    }

    /// <summary>
    /// Adds amount to the protect amount read from GameContext, stores the sum on the globals
    /// event, then notifies subscribers.
    /// </summary>
    public static void AddSethProtects(int amount)
    {
        var protecAmount = GameContext.Current.SethProtectAmount + amount;
        GameContext.Current.Events["globals"].Set("SethProtectAmount", protecAmount);
        GameContext.Current.NotifySubscribers();
    }

    /// <summary>
    /// Builds the localized bonus line for a cult from the current bonus values. Ids are lower
    /// case, and "sokar" uses the seker text key. Only ra, thoth and osiris have a separate
    /// notification text; for other cults the notification flag is ignored. An unknown id yields an
    /// empty string.
    /// </summary>
    public static string GetCultBonusText(string cultId, bool notification = false)
    {
        if (cultId == "horus")
            return LocalizationManager.Get("cult_horus_bonus_view", HorusCultureBonus.ToString("0.#"), HorusArmyBonus.ToString("0.#"), HorusWorshipDuration);

        if (cultId == "seth")
            return LocalizationManager.Get("cult_seth_bonus_view", SethProtectBonus);

        if (cultId == "hapi")
            return LocalizationManager.Get("cult_hapi_bonus_view", HapiFoodBonus.ToString("0.#"), HapiWorshipDuration);

        if (cultId == "neith")
        {
            var neighbors = LocalizationManager.Get("cult_neith_bonus_view_neighborns");
            return LocalizationManager.Get("cult_neith_bonus_view", NeithArmyBonus.ToString("0.#"), NeithWorshipDuration, neighbors);
        }

        if (cultId == "ptah")
            return LocalizationManager.Get("cult_ptah_bonus_view", PtahProductionBonus.ToString("0.#"), PtahWorshipDuration);

        if (cultId == "sokar")
            return LocalizationManager.Get("cult_seker_bonus_view", SekerWonderRentBonus.ToString("0.#"), SekerWorshipDuration);

        if (cultId == "bastet")
            return LocalizationManager.Get("cult_bastet_bonus_view", BastetBonus.ToString("0.#"), BastetDuration);

        if (cultId == "seshat")
            return LocalizationManager.Get("cult_seshat_bonus_view", SeshatProductionBonus.ToString("0.#"),
                SeshatLuxuryBonus.ToString("0.#"));

        if (cultId == "hathor")
            return LocalizationManager.Get("cult_hathor_bonus_view", HathorFoodBonus.ToString("0.#"));

        if (cultId == "ra")
            return notification ? LocalizationManager.Get("cult_ra_bonus_view_notification", RaBonus.ToString("0.#")) : LocalizationManager.Get("cult_ra_bonus_view", RaBonus.ToString("0.#"), RaDuration);

        if (cultId == "thoth")
            return notification ? LocalizationManager.Get("cult_thoth_bonus_view_notification", ThothCultureBonus.ToString("0.#")) : LocalizationManager.Get("cult_thoth_bonus_view", ThothCultureBonus.ToString("0.#"));

        if (cultId == "osiris")
            return notification ? LocalizationManager.Get("cult_osiris_bonus_view_notification", OsirisPowerBonus().ToString("0.#")) : LocalizationManager.Get("cult_osiris_bonus_view", OsirisPowerBonus().ToString("0.#"), OsirisWorshipDuration);

        return string.Empty;
    }

    #region Bonus Multipliers

    /// <summary>
    /// Cached cast of the globals event. The cache isn't tied to GameContext.Current, so Flush must
    /// run before another game's globals are used; otherwise this keeps returning the old event.
    /// The explicit cast throws InvalidCastException if the entry isn't an Events.Globals.
    /// </summary>
    public static Events.Globals GlobalsEvent
    {
        get
        {
            return _globalsEvent ?? (_globalsEvent = (Events.Globals)GameContext.Current.Events["globals"]);
        }
    }

	/// <summary>
	/// The cult bonuses below share one formula: base × CultPowerBonusFromOsiris() ×
	/// AllCultsPowerModifier(). With an Osiris factor of 1 and almighty_gods (1.5), this base of 20
	/// gives 30.
	/// </summary>
	public static float HorusCultureBonus
	{
		get
		{
            return 20 * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
		}
	}

    /// <summary>
    /// Бонус к армии при служении Хору
    /// </summary>
	public static float HorusArmyBonus
	{
		// Same formula with a base of 10.
		get
		{
            return 10 * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
	}

    /// <summary>
    /// Длительность служения Хору
    /// </summary>
	public static int HorusWorshipDuration
	{
		get
		{
            // Every worship duration in this region is 5 turns plus the shared CultDurationBonus.
            return 5 + GlobalsEvent.CultDurationBonus;
		}
	}

    public static float HapiFoodBonus
    {
        get
        {
            return 10 * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
    }

    public static int HapiWorshipDuration
    {
        get
        {
            return 5 + GlobalsEvent.CultDurationBonus;
        }
    }

    /// <summary>
    /// Бонус к армии при служении Неит
    /// </summary>
    public static float NeithArmyBonus
    {
        get
        {
            // Capped at 80 after the multiplication, so a raw 90 becomes 80.
            return Mathf.Min(80, 10 * CultPowerBonusFromOsiris() * AllCultsPowerModifier());
        }
    }

    /// <summary>
    /// Длительность служения Неит
    /// </summary>
    public static int NeithWorshipDuration
    {
        get
        {
            return 5 + GlobalsEvent.CultDurationBonus;
        }
    }

    /// <summary>
    /// Бонус к прибавке на рабочих при служении Птаху
    /// </summary>
    public static float PtahProductionBonus
    {
        get
        {
            return 10 * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
    }

    /// <summary>
    /// Длительность служения Птаху
    /// </summary>
    public static int PtahWorshipDuration
    {
        get
        {
            return 5 + GlobalsEvent.CultDurationBonus;
        }
    }

    /// <summary>
    /// Длительность служения Сокару
    /// </summary>
    public static int SekerWorshipDuration
    {
        get
        {
            return 5 + GlobalsEvent.CultDurationBonus;
        }
    }

    /// <summary>
    /// Бонус к сокращению аренды Люксов на строительство чудес при служении Сокару
    /// </summary>
    public static float SekerWonderRentBonus
    {
        get
        {
            return 5 * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
    }

    public static int SethProtectBonus
    {
        get
        {
            // almighty_gods is checked first, so it wins if both game params are selected.
            if (Global.GameParamSelected("almighty_gods"))
                return 3;
            if (Global.GameParamSelected("no_gods"))
                return 1;
            return 2;
        }
    }

    /// <summary>
    /// Бонус к производству на рабочих при служении Сешат
    /// </summary>
    public static float SeshatProductionBonus
    {
        get
        {
            // Fractional bases keep the bonus small: 0.5 × 1 × 0.5 under no_gods gives 0.25.
            return 0.5f * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
    }

    /// <summary>
    /// Бонус к прибавке Роскоши на рабочих при служении Сешат
    /// </summary>
    public static float SeshatLuxuryBonus
    {
        get
        {
            return 0.3F * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
    }

    public static float HathorFoodBonus
    {
        get
        {
            return 0.5f * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
    }

    public static float ThothCultureBonus
    {
        get
        {
            return 1 * CultPowerBonusFromOsiris() * AllCultsPowerModifier();
        }
    }

    public static int RaBonus
    {
        get
        {
            // Floored to an int: with an Osiris factor of 1, no_gods gives 25 and almighty_gods
            // gives 75, and a raw 50.5 becomes 50.
            return Mathf.FloorToInt(50 * CultPowerBonusFromOsiris() * AllCultsPowerModifier());
        }
    }

    public static int RaDuration
    {
        get
        {
            return 5 + GlobalsEvent.CultDurationBonus;
        }
    }

    public static int OsirisWorshipDuration
    {
        get
        {
            return 5 + GlobalsEvent.CultDurationBonus;
        }
    }

    /// <summary>
    /// Base power plus the bonus accumulated on the globals event. InitGlobal sets the base to 0
    /// under no_gods and to 4 otherwise.
    /// </summary>
    public static float OsirisPowerBonus()
    {
        return OsirisBasicPowerBonus + GameContext.Current.Events["globals"].Get<float>("OsirisPowerBonus");
    }

    /// <summary>
    /// Add and Remove change the same stored sum by +modifier and −modifier, so equal values cancel
    /// exactly.
    /// </summary>
    public static void AddOsirisPowerBonus(float modifier)
    {
        SetOsirisPowerBonus(modifier);
    }

    public static void RemoveOsirisPowerBonus(float modifier)
    {
        SetOsirisPowerBonus(-modifier);
    }

    private static void SetOsirisPowerBonus(float modifier)
    {
        var value = GameContext.Current.Events["globals"].Get<float>("OsirisPowerBonus") + modifier;
        GameContext.Current.Events["globals"].Set("OsirisPowerBonus", value);
    }

    /// <summary>
    /// Adds the current Osiris power, as a percentage, to the cult multiplier on each call, so
    /// calls accumulate: with power 4 each call adds 0.04, and two calls add 0.08.
    /// </summary>
    public static void AddCultPowerBonusFromOsiris()
    {
        var modifier = OsirisPowerBonus() * 0.01f;
        var value = GameContext.Current.Events["globals"].Get<float>("CultPowerBonusFromOsiris") + modifier;
        GameContext.Current.Events["globals"].Set("CultPowerBonusFromOsiris", value);
    }

    public static float CultPowerBonusFromOsiris()
    {
        return GameContext.Current.Events["globals"].Get<float>("CultPowerBonusFromOsiris");
    }

    /// <summary>
    /// no_gods is checked first, so it wins when both params are selected. It gives 0.5; otherwise
    /// almighty_gods gives 1.5, and the default is 1.
    /// </summary>
    public static float AllCultsPowerModifier()
    {
        if (GameParamSelected("no_gods")) return 0.5f;
        if (GameParamSelected("almighty_gods")) return 1.5f;
        return 1f;
    }

    public static int BastetBonus
    {
        get
        {
            // Capped at 80, then floored, so a raw 45.6 gives 45.
            return Mathf.FloorToInt(Mathf.Min(80, 30 * CultPowerBonusFromOsiris() * AllCultsPowerModifier()));
        }
    }

    public static int BastetDuration
    {
        get
        {
            return 5 + GlobalsEvent.CultDurationBonus;
        }
    }

    #endregion

    /// <summary>
    /// Static, and reset by InitGlobal for each new game; OsirisPowerBonus adds the stored bonus to
    /// it.
    /// </summary>
    public static float OsirisBasicPowerBonus = 4;
    public const float GameParamsAlmightyGodsCultBuff = 50f;
    public const float GameParamsAlmightyGodsPrologBuff = 10f;
    public const int GameParamsAlmightyGodsCultDuration = 1;

    public const float GameParamsNoGodsCultBuff = 50f;
    public const float GameParamsNoGodsPrologBuff = 14f;
    public const int GameParamsNoGodsCultDuration = 1;

    public const int GameParamsUfoFinalBonus = 2;

    public const int GameParamsMummyFinalBonus = 4;

    public const float MinCostForOsirisBonus = 0f;

    /// <summary>
    /// Default target list for the population limit methods when no improvements are passed.
    /// </summary>
    private static readonly string[] _populationImprovements =
    {
        "houses"
    };

    public const float BasicWorkerFoodCost = 10;
    public const int ExpeditionDuration = 10;

    /// <summary>
    /// Wonders that get an alternative title id while mode_ufo is on. The lookup ignores case.
    /// </summary>
    private static readonly string[] _wondersWithAlternativeTitles =
    {
        "Sneferu_House_1",
        "Sneferu_House_2",
        "Sneferu_House_3",
        "Sneferu_House_4",
        "Sneferu_House_5",
        "Sneferu_House_6",
        "Sneferu_House_7",
        "Sneferu_House_8",
        
        "Tomb_Sneferu_2",
        "Tomb_Sneferu_3",
        "Tomb_Cheops",
        "Tomb_Djedefre",
        "Tomb_Khafra",
        "Tomb_Menkaure",
    };

    public static float CultCostIncrement
    {
        get { return GlobalsEvent.CultCostIncrement; }
    }

    /// <summary>
    /// Uses the Horus cult's authority price as the general cost. The price plus the worship
    /// discount's added amount is raised to at least 1, multiplied by the discount's multiplier,
    /// and passed to MathUtility.UnsignedToFloor with 10. A price of 3 with an add of −5 is
    /// therefore raised to 1 before the multiplication.
    /// </summary>
    public static float GetGeneralCultMaatCost()
    {
        var cult = GameContext.Current.Cults["horus"];
        return MathUtility.UnsignedToFloor(Mathf.Max(1, cult.Prices["authority"] + cult.WorshipDiscount.AddModifier) * cult.WorshipDiscount.MultiplyModifier, 10);
    }

    /// <summary>
    /// Adds the source before setting its production, and notifies nobody, unlike AbsolutBonusSet.
    /// </summary>
    public static void AddAbsoluteBonusFromTech(GameEvent ev, string resourceId, float value)
    {
        SourceContext source = SourceContext.Create(ev, "techs");
        GameContext.Current.ResourcesContext[resourceId].AddSource(source);
        source.Production = value;
    }

    /// <summary>
    /// Add and Remove change one shared modifier by +modifier and −modifier. An empty target list
    /// means houses.
    /// </summary>
    public static void AddPopulationLimitModifierFromTeches(float modifier, params string[] targetImprovements)
    {
        SetPopulationLimitModifierFromTeches(modifier, targetImprovements);
    }

    public static void RemovePopulationLimitModifierFromTeches(float modifier, params string[] targetImprovements)
    {
        SetPopulationLimitModifierFromTeches(-modifier, targetImprovements);
    }

    /// <summary>
    /// Moves the stored modifier from its old value to the new one and corrects PopulationLimit.
    /// The correction covers each city cell without a society that holds a targeted improvement
    /// with a positive limit modifier. For each such cell the old contribution is removed and the
    /// new one added, both floored: old 0.5, new 1.5 and an improvement value of 2 replace
    /// floor(2.5) = 2 with floor(3.5) = 3, a gain of 1 per cell.
    /// </summary>
    private static void SetPopulationLimitModifierFromTeches(float modifier, params string[] targetImprovements)
    {
        var oldModifier = GameContext.Current.Events["globals"].Get<float>("PopulationLimitModifierFromTeches");
        var newModifier = oldModifier + modifier;
        GameContext.Current.Events["globals"].Set("PopulationLimitModifierFromTeches", newModifier);

        var targets = targetImprovements;
        // A params call with no arguments gives an empty array, and an explicit null is also
        // accepted; both fall back to _populationImprovements.
        if (targets == null || targets.Length == 0)
            targets = _populationImprovements;

        var populationLimit = GameContext.Current.PopulationLimit;
        var improvements = GameContext.Current.Improvements.Values.Where(x => x.PopulationLimitModifier > 0 && targets.Contains(x.Id)).ToArray();
        foreach (var improvement in improvements)
        {
            var cells = GameContext.Current.City.Cells.Values.Where(x => x.HasTask(improvement.Id) && !x.HasSociety).ToArray();
            foreach (var cell in cells)
            {
                populationLimit -= Mathf.FloorToInt(oldModifier + improvement.PopulationLimitModifier);
                populationLimit += Mathf.FloorToInt(newModifier + improvement.PopulationLimitModifier);
                cell.NotifySubscribers();
            }
        }

        // Written once after all cells are handled, from the copy read before the loop.
        GameContext.Current.PopulationLimit = populationLimit;
    }

    /// <summary>
    /// Empty rent gives an empty string. Each rent entry is (amount + added modifier) × multiplier,
    /// passed through UnsignedToFloor with 10 and shown as "-value icon".
    /// </summary>
    public static string GetImprovementRentText(Improvement imp)
    {
        if (imp.Rent.Length == 0)
            return string.Empty;

        var modifiers = GameContext.Current.GetImprovementModifiers(imp.Id);
        var rent = imp.Rent
            .Select(x => new { Key = x.ResourceId, Value = x.Amount, Modifier = modifiers.GetResourceModifierFor(x.ResourceId, ImprovementModifiersType.Rent) })
            .Select(x => string.Format("-{0} <icon={1}/>",
                MathUtility.UnsignedToFloor((x.Value + x.Modifier.AddModifier) * x.Modifier.MultiplyModifier, 10).ToString("0.#"),
                Consts.Resource.ResourceToIcon[x.Key]))
            .ToArray();

        return LocalizationManager.Get("improvement_desctiption_rent", string.Join(" ", rent));
    }

    /// <summary>
    /// Temple and palace bonuses are also scaled by TempleBonusModifier, palace amounts get a
    /// percent sign, and the flax field never lists its luxury bonus. The stored absolute bonus for
    /// the improvement is added to each amount before the multipliers.
    /// </summary>
    public static string GetImprovementBonusText(Improvement imp)
    {
        if (imp.Bonus.Length == 0)
            return LocalizationManager.Get("improvement_description_bonus_empty");

        float bonusModifier = 1f;
        if (imp.Id == "temple" || imp.Id == "palace")
            bonusModifier = GameContext.Current.TempleBonusModifier;

        float absoluteBonus = GetAbsoluteBonusToImprovement(imp.Id);

        string percentSign = string.Empty;
        if (imp.Id == "palace")
            percentSign = "%";

        var modifiers = GameContext.Current.GetImprovementModifiers(imp.Id);
        var bonus = imp.Bonus
            .Select(x => new { Key = x.ResourceId, Value = x.Amount, Modifier = modifiers.GetResourceModifierFor(x.ResourceId, ImprovementModifiersType.Bonus) })
            .Where(x => imp.Id != "field_flax" || x.Key != "luxury")
            .Select(x => string.Format("+{0}{2} <icon={1}/>",
                MathUtility.UnsignedToFloor((x.Value + x.Modifier.AddModifier + absoluteBonus) * x.Modifier.MultiplyModifier * bonusModifier, 10).ToString("0.#"),
                Consts.Resource.ResourceToIcon[x.Key],
                percentSign))
            .ToArray();

        return LocalizationManager.Get("improvement_description_bonus", string.Join(" ", bonus));
    }

    /// <summary>
    /// Cost adds ImprovementCostDiscount as a further multiplier and passes the improvement's
    /// duration as a second text argument.
    /// </summary>
    public static string GetImprovementCostText(Improvement imp)
    {
        var modifiers = GameContext.Current.GetImprovementModifiers(imp.Id);
        var cost = imp.Cost
            .Select(x => new { Key = x.ResourceId, Value = x.Amount, Modifier = modifiers.GetResourceModifierFor(x.ResourceId, ImprovementModifiersType.Cost) })
            .Select(x => string.Format("-{0} <icon={1}/>",
                MathUtility.UnsignedToFloor((x.Value + x.Modifier.AddModifier) * x.Modifier.MultiplyModifier * GameContext.Current.ImprovementCostDiscount, 10).ToString("0.#"),
                Consts.Resource.ResourceToIcon[x.Key]))
            .ToArray();

        return LocalizationManager.Get("improvement_description_cost", string.Join(" ", cost), imp.Duration);
    }

    /// <summary>
    /// Routes a flat bonus to the globals key for that improvement and applies it to the ones
    /// already built. Ids other than the seven listed do nothing.
    /// </summary>
    [Obsolete("Not used")]
    public static void AddAbsoluteBonusToImprovement(string improvementId, float bonus)
    {
        if (improvementId == "pasture")
            AddAbsoluteBonusValue("AbsoluteBonusToPasture", improvementId, bonus);
        if (improvementId == "garden")
            AddAbsoluteBonusValue("AbsoluteBonusToGarden", improvementId, bonus);
        if (improvementId == "cemetery")
            AddAbsoluteBonusValue("AbsoluteBonusToCemetery", improvementId, bonus);
        if (improvementId == "workshop")
            AddAbsoluteBonusValue("AbsoluteBonusToWorkshop", improvementId, bonus);
        if (improvementId == "jewellery_workshop")
            AddAbsoluteBonusValue("AbsoluteBonusToJewellery", improvementId, bonus);
        if (improvementId == "temple")
            AddAbsoluteBonusValue("AbsoluteBonusToTemple", improvementId, bonus);
        if (improvementId == "palace")
            AddAbsoluteBonusValue("AbsoluteBonusToPalace", improvementId, bonus);
    }

    /// <summary>
    /// Raises the stored total, then adds the same amount to improvements already on the city map.
    /// </summary>
    private static void AddAbsoluteBonusValue(string key, string improvementId, float bonus)
    {
        var value = GameContext.Current.Events["globals"].Get<float>(key);
        GameContext.Current.Events["globals"].Set(key, value + bonus);
        UpdateCurrentImprovements(improvementId, bonus);
    }

    /// <summary>
    /// For each city cell with the improvement, adds bonus to every price of its task, except that
    /// pasture only raises food. It then refreshes productivity using the cell's workers count.
    /// Keys are copied first so Prices can be written while looping.
    /// </summary>
    private static void UpdateCurrentImprovements(string improvementId, float bonus)
    {
        var cells = GameContext.Current.City.Cells.Values.Where(x => x.HasTask(improvementId));
        foreach (var cell in cells)
        {
            var task = cell.FindTask(improvementId);
            var keys = task.Prices.Keys.ToArray();
            foreach (var key in keys)
            {
                if (improvementId != "pasture" || key == "food")
                    task.Prices[key] += bonus;
            }

            task.UpdateProductivity(cell.WorkersCount);
        }
    }

    /// <summary>
    /// Returns the stored total for the seven known ids and 0 for any other.
    /// GetImprovementBonusText adds it to every bonus amount.
    /// </summary>
    [Obsolete("Absolute bonuses not used")]
    public static float GetAbsoluteBonusToImprovement(string improvementId)
    {
        if (improvementId == "pasture")
            return GameContext.Current.Events["globals"].Get<float>("AbsoluteBonusToPasture");
        if (improvementId == "garden")
            return GameContext.Current.Events["globals"].Get<float>("AbsoluteBonusToGarden");
        if (improvementId == "cemetery")
            return GameContext.Current.Events["globals"].Get<float>("AbsoluteBonusToCemetery");
        if (improvementId == "workshop")
            return GameContext.Current.Events["globals"].Get<float>("AbsoluteBonusToWorkshop");
        if (improvementId == "jewellery_workshop")
            return GameContext.Current.Events["globals"].Get<float>("AbsoluteBonusToJewellery");
        if (improvementId == "temple")
            return GameContext.Current.Events["globals"].Get<float>("AbsoluteBonusToTemple");
        if (improvementId == "palace")
            return GameContext.Current.Events["globals"].Get<float>("AbsoluteBonusToPalace");
        return 0f;
    }

    /// <summary>
    /// unhappy-4 when any city cell has houses, unhappy-5 otherwise.
    /// </summary>
    public static string GetUnhappyFresco()
    {
        return GameContext.Current.City.Cells.Values.Any(x => x.HasTask("houses")) ? "unhappy-4" : "unhappy-5";
    }

    public static float ExpeditionBonusModifier
    {
        get { return GlobalsEvent.ExpeditionBonusModifier; }
    }

    /// <summary>
    /// main_temple takes its title from the selected spirits bonus; with none selected it falls
    /// through to the general rules. Under mode_ufo the listed wonders get an _alt title id.
    /// </summary>
    public static string GetWonderTitleId(string wonderId)
    {
        if (wonderId == "main_temple")
        {
            if (GameContext.Current.Bonuses["start_spirits_frendly"].Selected)
                return "wonder_title_main_temple_horus";
            if (GameContext.Current.Bonuses["start_spirits_neutral"].Selected)
                return "wonder_title_main_temple_ptah";
            if (GameContext.Current.Bonuses["start_spirits_evil"].Selected)
                return "wonder_title_main_temple_seth";
        }

        if (GameParamSelected("mode_ufo") && _wondersWithAlternativeTitles.Contains(wonderId, StringComparer.OrdinalIgnoreCase))
            return string.Format("wonder_title_{0}_alt", wonderId);

        return "wonder_title_" + wonderId;
    }

    /// <summary>
    /// Population times a factor that stays at 1 up to turn 50 and is 0.02 per turn after that,
    /// rounded up: population 150 at turn 100 gives 300.
    /// </summary>
    public static int GetCultureBonusByTurn()
    {
        var modifier = Mathf.Max(1, GameContext.Current.Turn * 0.02f);

        return Mathf.CeilToInt(GameContext.Current.Population * modifier);
    }

    /// <summary>
    /// 2% of the culture bonus, rounded up: 300 gives 6, and any positive bonus gives at least 1.
    /// </summary>
    public static int GetCultureProductionByTurn()
    {
        return Mathf.CeilToInt(0.02f * GetCultureBonusByTurn());
    }

    /// <summary>
    /// Values below 0.1, including every negative value, are hidden.
    /// </summary>
    public static bool ShowValue(float value)
    {
        if (value < 0.1f) return false;
        return true;
    }

    /// <summary>
    /// Builds the loader hint table once. Each entry holds a title key, a text key, a fresco id and
    /// a number kept as a string, which CreateLoaderHint parses to index Calendar.Current. The keys
    /// run from 0 to 24 with no gaps.
    /// </summary>
    static Global()
    {
        var loaderHints = new Dictionary<int, string[]>()
                    {
                        {
                            0, new[]
                                   {
                                       "history_event_copt_colossus_title", "history_event_copt_colossus_text", "courier_primitive_egypt",
                                       "110"
                                   }
                            },
                        {
                            1, new[]
                                   {
                                       "history_event_first_cannan_contact_title", "history_event_first_cannan_contact_text",
                                       "courier_primitive_mesopotamia",
                                       "9"
                                   }
                            },
                        {
                            2, new[]
                                   {
                                       "history_event_first_nation_division_title", "history_event_first_nation_division_text",
                                       "courier_primitive_europe", "12"
                                   }
                            },
                        {
                            3, new[]
                                   {
                                       "history_event_hierakonpolis_golden_age_title",
                                       "history_event_hierakonpolis_golden_age_text",
                                       "courier_primitive_egypt", "20"
                                   }
                            },
                        {
                            4, new[]
                                   {
                                       "history_event_abydos_title", "history_event_abydos_text", "priests_offering_dead", "32"
                                   }
                            },
                        {
                            5, new[]
                                   {
                                       "history_cuneiform_invention_title", "history_cuneiform_invention_text",
                                       "courier_primitive_mesopotamia", "74"
                                   }
                            },
                        {
                            6, new[]
                                   {
                                       "history_event_first_egypt_chiefdom_title", "history_event_first_egypt_chiefdom_text",
                                       "courier_primitive_egypt",
                                       "5"
                                   }
                            },
                        {
                            7, new[]
                                   {
                                       "history_event_aegean_sea_settlements_title", "history_event_aegean_sea_settlements_text",
                                       "courier_europe", "133"
                                   }
                            },
                        {
                            8, new[]
                                   {
                                       "history_event_religious_holydays_title", "history_event_religious_holydays_text",
                                       "priests_procession", "161"
                                   }
                            },
                        {
                            9, new[]
                                   {
                                       "history_event_minoan_period_title", "history_event_minoan_period_text",
                                       "courier_europe", "202"
                                   }
                            },
                        {
                            10, new[]
                                    {
                                        "history_event_punt_expedition_title", "history_event_punt_expedition_text",
                                        "caravan-egyptian-1", "224"
                                    }
                            },
                        {
                            11, new[]
                                    {
                                        "history_event_urus_city_banner_title", "history_event_urus_city_banner_text",
                                        "courier_mesopotamia", "225"
                                    }
                            },
                        {
                            12, new[]
                                    {
                                        "history_event_ancient_papyrus_title", "history_event_ancient_papyrus_text",
                                        "pyramids_building", "235"
                                    }
                            },
                        {
                            13, new[]
                                    {
                                        "history_event_great_indus_city_title", "history_event_great_indus_city_text",
                                        "courier_mesopotamia", "240"
                                    }
                            },
                        {
                            14, new[]
                                    {
                                        "history_event_first_sun_calendar_title", "history_event_first_sun_calendar_text",
                                        "priests_offering_sun", "242"
                                    }
                            },
                        {
                            15, new[]
                                    {
                                        "history_event_mankaure_and_his_wife_title", "history_event_mankaure_and_his_wife_text",
                                        "priests_funeral", "246"
                                    }
                            },
                        {
                            16, new[]
                                    {
                                        "history_event_stonehenge_title", "history_event_stonehenge_text", "courier_europe",
                                        "250"
                                    }
                            },
                        {
                            17, new[]
                                    {
                                        "history_event_old_kingdom_chronicle_title", "history_event_old_kingdom_chronicle_text",
                                        "pharaoh_speak", "256"
                                    }
                            },
                        {
                            18, new[]
                                    {
                                        "history_event_pharaoh_title_title", "history_event_pharaoh_title_text", "pharaoh_speak",
                                        "261"
                                    }
                            },
                        {
                            19, new[]
                                    {
                                        "history_event_tomb_tri_title", "history_event_tomb_tri_text", "priests_offering_dead",
                                        "263"
                                    }
                            },
                        {
                            20, new[]
                                    {
                                        "history_event_careless_raur_title", "history_event_careless_raur_text",
                                        "priests_offering_dead", "266"
                                    }
                            },
                        {
                            21, new[]
                                    {
                                        "history_event_mesopotamia_laws_title", "history_event_mesopotamia_laws_text",
                                        "courier_mesopotamia", "268"
                                    }
                            },
                        {
                            22, new[]
                                    {
                                        "history_event_china_misery_title", "history_event_china_misery_text", "courier_mesopotamia",
                                        "290"
                                    }
                            },
                        {
                            23, new[]
                                    {
                                        "history_event_indus_exodus_title", "history_event_indus_exodus_text", "courier_mesopotamia",
                                        "292"
                                    }
                            },
                        {
                            24, new[]
                                    {
                                        "history_event_akkad_empire_title", "history_event_akkad_empire_text", "courier_mesopotamia",
                                        "295"
                                    }
                            }
                        };

        _loaderData = loaderHints;
    }

    private static readonly Dictionary<int, string[]> _loaderData;

    /// <summary>
    /// Picks a random key from 0 to Count − 1, which works only because the keys are contiguous
    /// from 0; a gap would make the indexer throw. The fourth field must parse as an int, or
    /// int.Parse throws.
    /// </summary>
    public static void CreateLoaderHint()
    {
        var index = UnityEngine.Random.Range(0, _loaderData.Count);
        LoaderHintTitle = string.Format("{0}. {1}",LocalizationManager.Get(_loaderData[index][0]), LocalizationManager.Get("wonder_year",Calendar.Current[int.Parse(_loaderData[index][3])]));
        LoaderHintText = LocalizationManager.Get(_loaderData[index][1]);
        LoaderFrescoId = _loaderData[index][2];
    }

    /// <summary>
    /// Set only by CreateLoaderHint, and null before its first call.
    /// </summary>
    public static string LoaderHintTitle { get; private set; }
    public static string LoaderFrescoId { get; private set; }
    public static string LoaderHintText { get; private set; }

    /// <summary>
    /// The six upgrade events whose costs rise together in IncrementUpgradeEventCost.
    /// </summary>
    private static string[] _upgradeEvents = new[]
                                                 {
                                                     "UpgradeFieldsEndless", "UpgradeWorkshopsEndless",
                                                     "UpgradeBarracksEndless", "UpgradeTaxesEndless",
                                                     "UpgradeCultureEndless", "UpgradeCultsEndless"
                                                 };

    private const int SelfUpgradeEventCostIncrement = 20;
    private const int OthersUpgradeEventCostIncrement = 5;

    /// <summary>
    /// Reads as enabled only when both the story DLC flag and the stored flag are on. The setter
    /// ignores a request to enable without the DLC but always allows switching off, and every
    /// accepted set notifies game subscribers.
    /// </summary>
    public static bool EndlessModeEnabled
    {
        get { return GlobalConfig.Instance.StoryDlcEnabled && GlobalsEvent.EndlessModeEnabled; }
        set
        {
            if (value && GlobalConfig.Instance.StoryDlcEnabled == false)
            {
                return;
            }

            GlobalsEvent.EndlessModeEnabled = value;
            GameContext.Current.NotifySubscribers();
        }
    }

    public static bool EndlessActionsEnabled
    {
        get { return GlobalsEvent.EndlessActionsEnabled; }
        set
        {
            GlobalsEvent.EndlessActionsEnabled = value;
            GameContext.Current.NotifySubscribers();
        }
    }
    
    /// <summary>
    /// Raises the chosen event's cost by 20% and every other upgrade event's cost by 5%, all
    /// floored: 100 becomes 120 for the chosen event. Small costs don't move under the 5% step,
    /// since 19 × 1.05 = 19.95 floors to 19. If the id isn't in the list, Remove drops nothing, so
    /// all six get 5% and the id's own event also gets 20%.
    /// </summary>
    public static void IncrementUpgradeEventCost(string sourceEventId)
    {
        var cost = GameContext.Current.Events[sourceEventId].Get<int>("Cost");
        cost = Mathf.FloorToInt(cost * (1 + SelfUpgradeEventCostIncrement / 100f));
        GameContext.Current.Events[sourceEventId].Set("Cost", cost);

        var otherEvents = _upgradeEvents.ToList();
        otherEvents.Remove(sourceEventId);

        for (int i = 0; i < otherEvents.Count; i++)
        {
            cost = GameContext.Current.Events[otherEvents[i]].Get<int>("Cost");
            cost = Mathf.FloorToInt(cost * (1 + OthersUpgradeEventCostIncrement / 100f));
            GameContext.Current.Events[otherEvents[i]].Set("Cost", cost);
        }
    }

    /// <summary>
    /// A missing param counts as not selected. micromanagement_large_scale_works also reads as
    /// selected whenever micromanagement_construction is selected.
    /// </summary>
    public static bool GameParamSelected(string paramName)
    {
        if (!GameContext.Current.GameParams.ContainsKey(paramName)) 
            return false;

        if (paramName.Equals("micromanagement_large_scale_works", StringComparison.Ordinal) &&
            GameContext.Current.GameParams["micromanagement_construction"].Selected)
        {
            return true;
        }
        
        return GameContext.Current.GameParams[paramName].Selected;
    }

    /// <summary>
    /// Wonder id to cell id, one pair per row. Some ids appear in more than one row, and
    /// FindTombIndex returns the first matching row.
    /// </summary>
    public static readonly string[,] TombsIdToCellId =
            {
                { "Tomb_Aha", "MS02" }, { "Tomb_Djer", "MS02" }, { "Tomb_Djet", "MS02" }, { "Tomb_Merneith", "MS02" },
                { "Tomb_Den", "MS02" }, { "Tomb_Anedjib", "MS02" }, { "Tomb_Semerkhet", "MS02" }, { "Tomb_Qaa", "MS02" },

                { "Tomb_Hotepsekhemwy", "MS04" }, { "Tomb_Raneb", "MS04" }, { "Tomb_Nynetjer", "MS04" }, { "Tomb_Senedj", "MS04" }, { "Tomb_Weneg", "MS04" }, { "Tomb_Sekhemkhet", "MS04" }, { "Tomb_Shepseskaf", "MS09" },

                { "Tomb_Userkaf", "MS04" }, { "Tomb_Djedkare", "MS07" }, { "Tomb_Unas", "MS04" },
                { "Tomb_Teti", "MS04" }, { "Tomb_Pepi_1", "MS07" }, { "Tomb_Merenre", "MS07" },
                { "Tomb_Pepi_2", "MS09" }, { "Tomb_Ibi", "MS09" },

                { "joser", "MS04" }, { "Tomb_Sekhemkhet", "MS04" }, { "Tomb_Shepseskaf", "MS09" },
                { "Tomb_Userkaf", "MS04" }, { "Tomb_Djedkare", "MS07" }, { "Tomb_Unas", "MS04" },
                { "Tomb_Teti", "MS04" }, { "Tomb_Pepi_1", "MS07" }, { "Tomb_Merenre", "MS07" },
                { "Tomb_Pepi_2", "MS09" }, { "Tomb_Ibi", "MS09" },

                { "Tomb_Baka", "ED03" }, { "Tomb_Cheops", "ED03" }, { "Tomb_Djedefre", "ED03" }, { "Tomb_Huni", "ED03" }, { "Tomb_Khaba", "ED03" }, { "Tomb_Khafra", "ED03" }, { "Tomb_Menkaure", "ED03" }, { "Tomb_Neferefre", "ED03" }, { "Tomb_Neferirkare", "ED03" }, { "Tomb_Nyuserre", "ED03" }, { "Tomb_Sahure", "ED03" }, { "Sphinx", "ED03" }, { "Temple_Nyuserre", "ED03" }
            };
    /// <summary>
    /// Same two-column layout for the Sneferu wonders.
    /// </summary>
    public static readonly string[,] SneferuIdToCellId =
    {
        { "Tomb_Sneferu_1", "ED03" }, { "Tomb_Sneferu_2", "ED03" }, { "Tomb_Sneferu_3", "ED03" },
        { "Sneferu_House_1", "ED04" }, { "Sneferu_House_2", "ED02" },
        { "Sneferu_House_3", "ED05" }, { "Sneferu_House_4", "ED07" },
        { "Sneferu_House_5", "ED08" }, { "Sneferu_House_6", "ED09" },
        { "Sneferu_House_7", "ED09" }, { "Sneferu_House_8", "ED10" }
    };

    public const int MummyKillBonusPerTomb = 1;
    public const int MummyKillBonusLocalCult = 1;
    public static int FindTombIndex(string wonderId)
    {
        return FindTombIndex(TombsIdToCellId, wonderId);
    }

    public static int FindSneferuTombIndex(string wonderId)
    {
        return FindTombIndex(SneferuIdToCellId, wonderId);
    }

    /// <summary>
    /// Scans rows from 0 to GetUpperBound(0), which is the last row index, comparing ids without
    /// regard to case. Returns −1 when nothing matches.
    /// </summary>
    private static int FindTombIndex(string[,] tombs, string wonderId)
    {
        for (int i = 0; i <= tombs.GetUpperBound(0); ++i)
            if (wonderId.Equals(tombs[i, 0], StringComparison.OrdinalIgnoreCase))
                return i;
        return -1;
    }

    /// <summary>
    /// Clears the cached globals event, so the next GlobalsEvent read takes it from the current
    /// game.
    /// </summary>
    public static void Flush()
    {
        _globalsEvent = null;
    }

    /// <summary>
    /// An oblivion counter of 1, 2 or 3 gives 1, 3 or 6; 0 or any higher count gives 0.
    /// </summary>
    public static int AncestorsScoreDebuff
    {
        get
        {
            var game = GameContext.Current;

            if (game.AncestorsOblivionTriggeredCounter == 1)
                return 1;

            if (game.AncestorsOblivionTriggeredCounter == 2)
                return 3;

            if (game.AncestorsOblivionTriggeredCounter == 3)
                return 6;

            return 0;
        }
    }

    /// <summary>
    /// Level 0 means no mummies. Otherwise a count is rolled for the level and a mummy task is
    /// created on the cell.
    /// </summary>
    public static void AddMummyToCell(CellContext cell)
    {
        int level = GetMummyLevel(cell);
        if (level == 0)
            return;
        cell.MummiesCount = GetMummyCount(level);
        var template = new MummyTaskTemplate(cell);
        template.CreateTaskFrom(cell);
    }

    /// <summary>
    /// City cells take their level from the terrain: floodplain, shore or the two swamp types give
    /// 1, hills give 2, and highlands or wadi give 3. A city cell with none of these, and any
    /// non-city cell, falls to the threat level: 1 gives 3, 2 gives 4, 3 gives 5, 4 and 5 give 6,
    /// and any other value gives 0.
    /// </summary>
    public static int GetMummyLevel(CellContext cell)
    {
        if (cell.CityCell)
        {
            if (cell.CellLandscape.ID == "h_floodplain" ||
                cell.CellLandscape.ID == "h_shore" ||
                cell.CellLandType.ID == "e_swamp_gathering" ||
                cell.CellLandType.ID == "e_swamp_hunting")
                return 1;
            if (cell.CellLandscape.ID == "h_hills")
                return 2;
            if (cell.CellLandscape.ID == "h_highlands" ||
                cell.CellLandscape.ID == "h_wadi")
                return 3;
        }
        switch (cell.ThreatLevel)
        {
            case 1: return 3;
            case 2: return 4;
            case 3: return 5;
            case 4:
            case 5: return 6;
            default: return 0;
        }
    }

    /// <summary>
    /// Max bounds are exclusive, so level 1 gives 5–10, 2 gives 11–20, 3 gives 20–35, 4 gives
    /// 36–60, 5 gives 61–100 and 6 gives 101–500. Unknown levels use level 1's range.
    /// </summary>
    public static int GetMummyCount(int level)
    {
        switch (level)
        {
            case 1: return UnityEngine.Random.Range(5, 11);
            case 2: return UnityEngine.Random.Range(11, 21);
            case 3: return UnityEngine.Random.Range(20, 36);
            case 4: return UnityEngine.Random.Range(36, 61);
            case 5: return UnityEngine.Random.Range(61, 101);
            case 6: return UnityEngine.Random.Range(101, 501);
            default: return UnityEngine.Random.Range(5, 11);
        }
    }

    public static string GetMummyIcon(int mummyCount)
    {
        return "icon_mummy_" + GetMummyLevelByCount(mummyCount);
    }

    /// <summary>
    /// Reverses the count ranges to choose an icon. Level 3's range starts at 20, so a level-3 roll
    /// of 20 maps back to level 2.
    /// </summary>
    public static int GetMummyLevelByCount(int count)
    {
        if (count < 11)
            return 1;
        if (count < 21)
            return 2;
        if (count < 36)
            return 3;
        if (count < 61)
            return 4;
        if (count < 101)
            return 5;
        return 6;
    }

    public static void AddMummyKillBonus(int value)
    {
        GlobalsEvent.MummyKillBonus += value;
    }

    /// <summary>
    /// Tombs and cemeteries count toward the bonus only after tech_tombs is explored.
    /// </summary>
    public static int GetMummyKillBonus()
    {
        int tombsBonus = 0;
        if (MummyKillTombsBonusAvailable())
            tombsBonus = GlobalsEvent.TombsAndCemeteriesCounter;
        return GlobalsEvent.MummyKillBonus + tombsBonus;
    }

    public static bool MummyKillTombsBonusAvailable()
    {
        return GameContext.Current.Techs["tech_tombs"].Explored;
    }

    /// <summary>
    /// Cells on the outer edge of the Egypt map.
    /// </summary>
    private static string[] _egyptMapEdge = {"EW01", "EW02", "EZ01", "EZ03", "EO02",
                                                "EZ08", "EZ11", "EZ14", "EZ15",
                                                "ED14",
                                                "EV12", "EV13", "EV11", "EV09",
                                                "EW07",
                                                "ES04", "ES03", "EV02", "EV01",
                                                "EW05", "EW03"
                                                };
    private static string[] _cityMapEdge = {"MS01", "MS03", "MS05", "MV01", "MS07", "MV03",
                                            "MS08", "MS09", "MH17",
                                            "MG08", "MW05",
                                            "MG20","MG21","MG22","MG19","MG17","MG16","MG14","MG12","MG11","MG10","MG09",
                                            "MW01","MG02","MG01","MH11"
                                            };

    /// <summary>
    /// Checks both edge lists, so the same call works for city and Egypt cell ids.
    /// </summary>
    public static bool IsCellAtMapEgde(string cellid)
    {
        if (_cityMapEdge.Contains(cellid) || _egyptMapEdge.Contains(cellid))
            return true;
        return false;
    }
}
