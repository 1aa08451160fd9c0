/*
 * Keeps saved games in PlayerPrefs and moves the game between the menu and game scenes. A
 * semicolon-separated list of save names is stored under the "save_map" key. Each name owns two
 * more keys: name + "_save" holds the Save metadata as JSON, and name + "_game" holds the
 * serialized game model. SaveGame fills a SaveContext from GameContext.Current and the game model,
 * then writes it through SaveToPlayerPrefs. LoadGame runs the LoadAsync coroutine on the instance
 * that Awake stored, so a GameStateController must exist in the scene before any load. NewGame and
 * Exit detach autosave, show the loader and switch scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using JsonReader = Newtonsoft.Json.JsonReader;

public class GameStateController : MonoBehaviour
{
    #region Static Fields

    /// <summary>
    /// Assigned in Awake and used by LoadGame to start its coroutine, so loading fails until an
    /// instance has woken.
    /// </summary>
    private static GameStateController _instance;
    /// <summary>
    /// Set to true by LoadGame and to false by NewGame and Exit.
    /// </summary>
    public static bool GameWasLoaded;

    /// <summary>
    /// When true, Autosave returns at once; Quicksave and SaveGame do not read it.
    /// </summary>
    internal static bool SaveLoadLocked = false;

    #endregion

    #region Static Properties

    public LoaderController loaderController
    {
        get { return LoaderController.Instance; }
    }

    #endregion
    #region Files and Paths

    private static string SAVE_EXTENSION = ".json";
    private static string SAVE_MAP_FILE = "save_map.json";
    private static string SAVE_MAP_KEY = "save_map";
    /// <summary>
    /// Used both to split the index and, through First(), as the terminator appended after each
    /// name, so the stored index reads like "autosave;quicksave;".
    /// </summary>
    private static readonly string[] SAVE_MAP_SEPARATOR = { ";" };
    public static string AUTOSAVE_FILENAME = "autosave";
    public static string QUICKSAVE_FILENAME = "quicksave";

    /// <summary>
    /// Creates the folder on first access, so callers can open files in it directly; only the
    /// file-system helpers below use it.
    /// </summary>
    private static string saveDirectory
    {
        get
        {
            var directory = Application.persistentDataPath + "/saves/";
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }
    }

    #endregion
    #region Static Methods

    /// <summary>
    /// Searches the whole list from GetSaveMap, including its trailing placeholder entry, for any
    /// entry with IsUsed set.
    /// </summary>
    internal static bool CanWeLoad()
    {
        // We should have at least one save!
        var saveMap = GetSaveMap();
        var save = saveMap.Find((s) => { return s.IsUsed; });
        
        return save == null ? false : true;
    }
    /// <summary>
    /// Saving is refused while either of the two named start bonuses is selected, or once
    /// population has dropped to zero or below.
    /// </summary>
    internal static bool CanWeSave()
    {
        if (GameModelProvider.GetGameModel().Bonuses.Find(b => b.ID == "start_random_lastjudgment").Selected)
        {
            return false;
        }
        if (GameModelProvider.GetGameModel().Bonuses.Find(b => b.ID== "start_random_predetermination").Selected)
        {
            return false;
        }
        if (GameModelProvider.GetGameModel().Population <= 0)
        {
            return false;
        }
        return true;
    }

    void Awake()
    {
        _instance = this;
    }
    /// <summary>
    /// Splitting with RemoveEmptyEntries drops the blank part after the trailing ";". A name whose
    /// metadata throws while being read is logged and skipped, so the other saves are still listed.
    /// A metadata string that deserializes to null is skipped too. A new empty Save is always
    /// appended last.
    /// </summary>
    public static List<Save> GetSaveMap()
    {
        var result = new List<Save>();

        var saveFileNames = PlayerPrefs.GetString(SAVE_MAP_KEY, string.Empty);
        var saveFiles = saveFileNames.Split(SAVE_MAP_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
        foreach (var saveFile in saveFiles)
        {
            try
            {
                // An absent key yields an empty string rather than an error.
                var saveString = PlayerPrefs.GetString(saveFile + "_save", string.Empty);
                var save = JsonConvert.DeserializeObject<Save>(saveString);
                if (save != null)
                {
                    result.Add(save);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error: " + ex.StackTrace);
            }
        }

        // Add empty save at the end of the list
        result.Add(new Save());

        return result;
    }

    /// <summary>
    /// The flag and the loader are set before the coroutine starts, so the loader shows from the
    /// first frame of loading.
    /// </summary>
    public static void LoadGame(SaveContext save)
    {
        GameWasLoaded = true;
        ActivateLoader();
        _instance.StartCoroutine(_instance.LoadAsync(save));       
    }

    /// <summary>
    /// Yields a frame between the heavy steps so the loader can redraw. It reads the game data,
    /// rebuilds the model from it, and deletes the save if the predetermination bonus is selected.
    /// It then waits for asset unloading to finish before switching to the game scene.
    /// </summary>
    IEnumerator LoadAsync(SaveContext save)
    {
        // Wait a bit
        yield return null;

        string gameData = String.Empty;

        {
            // Becomes an empty string when no "_game" key exists for the filename.
            gameData = LoadDataFromPlayerPrefs(save.Filename);
        }

        GameModelProvider.IstantiateWith(gameData);
        // Another delay
        yield return null;

        GameModel newGameModel = GameModelProvider.GetGameModel();

        // Another delay
        yield return null;

        // A game with this bonus can be loaded only once, because its save is removed straight
        // after loading.
        if (newGameModel.Bonuses.Find(b => b.ID == "start_random_predetermination").Selected)
        {
            save.IsUsed = false;
            DeleteSave(save);
        }

        // Another delay
        yield return null;

        gameData = null;

        // isDone is polled once per frame, so the scene switch waits until unloading completes.
        AsyncOperation operation = Resources.UnloadUnusedAssets();

        while (!operation.isDone)
        {
            yield return null;
        }

        MainController.SwitchScene("Game Scene");
    }

    /// <summary>
    /// This path is gated by CanWeSave, like saving. The quicksave is loaded only when an entry
    /// named "quicksave" exists and is marked used.
    /// </summary>
    internal static void Quickload()
    {
        if (!CanWeSave())
        {
            return;
        }

        // Read afresh, so a quicksave made since the list was last read is found.
        SaveLoadController.saveCollection = GetSaveMap();

        Save save = SaveLoadController.saveCollection.FirstOrDefault((s) => { return s.Filename == QUICKSAVE_FILENAME; });

        if (save != null)
        {
            SaveContext context = new SaveContext(save);
            if (context.IsUsed)
            {
                LoadGame(context);
            }
        }
    }

    /// <summary>
    /// A null context is ignored. Only the PlayerPrefs keys are removed; the name stays in the
    /// save_map index.
    /// </summary>
    public static void DeleteSave(SaveContext save)
    {
        if (save == null)
        {
            return;
        }
        DeleteSaveFromFileSystem(save.Filename);
    }

    /// <summary>
    /// Reads a file whose first line is the save metadata and returns everything after it.
    /// </summary>
    static string LoadSaveFromFileSystem(string saveName)
    {
        using (var reader = File.OpenText(saveDirectory + saveName + SAVE_EXTENSION))
        {
            // First line is the save's info
            var info = reader.ReadLine();
            var gameData = reader.ReadToEnd();
            return gameData;
        }
    }

    /// <summary>
    /// Writes the metadata JSON as the first line and the game data after it, the layout
    /// LoadSaveFromFileSystem reads.
    /// </summary>
    static void SaveToFileSystem(Save save, string data)
    {
        using (var writer = new StreamWriter(saveDirectory + save.Filename + SAVE_EXTENSION))
        {
            // First line is the save's info
            var info = JsonConvert.SerializeObject(save);
            writer.WriteLine(info); writer.Write(data);
        }
    }

    /// <summary>
    /// PlayerPrefs.Save writes the deletion out immediately.
    /// </summary>
    static void DeleteSaveFromFileSystem(string save)
    {
        //Cleanup info
        PlayerPrefs.DeleteKey(save + "_save");
        PlayerPrefs.DeleteKey(save + "_game");
        PlayerPrefs.Save();     
    }

    private static string LoadDataFromPlayerPrefs(string saveFileName)
    {
        return PlayerPrefs.GetString(saveFileName + "_game", string.Empty);
    }

    /// <summary>
    /// Appends the name to the index only when it is not already there, then overwrites both data
    /// keys. Saving twice as "quicksave" therefore leaves one index entry and replaces the data.
    /// </summary>
    public static void SaveToPlayerPrefs(Save save, string gameData)
    {
        var saveMap = PlayerPrefs.GetString(SAVE_MAP_KEY, string.Empty);
        // Entries are compared whole, so a name contained in an existing one, such as "save" inside
        // "autosave", is still added to the index.
        if (!saveMap.Split(SAVE_MAP_SEPARATOR, StringSplitOptions.RemoveEmptyEntries).Contains(save.Filename))
        {
            // Example: index "autosave;" with filename "quicksave" becomes "autosave;quicksave;".
            PlayerPrefs.SetString(SAVE_MAP_KEY, saveMap + save.Filename + SAVE_MAP_SEPARATOR.First());
        }
        var info = JsonConvert.SerializeObject(save);

        PlayerPrefs.SetString(save.Filename + "_save", info);
        PlayerPrefs.SetString(save.Filename + "_game", gameData);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Always writes to the fixed "autosave" name, so each autosave replaces the previous one.
    /// After saving, the configured autosave function runs through the "Functions" event; a missing
    /// context or event only logs a warning.
    /// </summary>
    public static void Autosave()
    {
        if (SaveLoadLocked) return;
        if (SaveLoadController.saveCollection == null)
        {
            SaveLoadController.saveCollection = GetSaveMap();
        }

        SaveGame(new SaveContext(new Save())
        {
            Name = "ui_autosave",
            Filename = AUTOSAVE_FILENAME
        });
        GameContext ctx = GameContext.Current;
        if (ctx == null)
        {
            Debug.LogWarning("GameContext.Current is null");
            return;
        }
        GameEvent functions = ctx.Events["Functions"];
        if (functions == null)
        {
            Debug.LogWarning("functions is null");
            return;
        }
        functions.SafeCall((GlobalConfig.Instance).OnAutoSaveFunction);
    }
    /// <summary>
    /// Gated by CanWeSave instead of SaveLoadLocked, and overwrites the single "quicksave" slot.
    /// </summary>
    public static void Quicksave()
    {
        if (!CanWeSave())
        {
            return;
        }
        if (SaveLoadController.saveCollection == null)
        {
            SaveLoadController.saveCollection = GetSaveMap();
        }

        SaveGame(new SaveContext(new Save())
            {
                Name = "ui_quicksave",
                Filename = QUICKSAVE_FILENAME
            });
        GameContext.Current.Events["Functions"].SafeCall((GlobalConfig.Instance).OnQuickSaveFunction);
    }

    /// <summary>
    /// Marks the save as used and stamps it with the time, population, turn, social icon and game
    /// version. Selected bonuses are sorted by Column and read by position. For example, columns 2,
    /// 0, 3, 1 fill First to Fourth in the order 0, 1, 2, 3.
    /// </summary>
    public static void SaveGame(SaveContext save)
    {
        GameContext gameContext = GameContext.Current;
        save.IsUsed = true;
        save.SaveDateTime = System.DateTime.Now;
        save.Population = gameContext.Population;
        save.Turn = gameContext.Turn;
        save.SocialIconID = gameContext.SocialIcon;
        save.GameVersion = GameModelProvider.GetGameModel().GameVersion;

        // Selected bonuses handling
        var bonuses = new List<StartBonusContext>(gameContext.Bonuses.Values).FindAll(b => b.Selected);
        var fbonuses = bonuses.OrderBy(s => s.Column).ToList(); 
        if (fbonuses.Count != 4)
        {
            Debug.Log("something goes wrong");
        }

        save.FirstBonusIcon = fbonuses[0].IconID;
        save.SecondBonusIcon = fbonuses[1].IconID;
        save.ThirdBonusIcon = fbonuses[2].IconID;
        save.FourthBonusIcon = fbonuses[3].IconID;

        // Selected params handling
        var gameparams = new List<StartBonusContext>(gameContext.GameParams.Values).FindAll(b => b.Selected);
        var fgameparams = gameparams.OrderBy(s => s.Column).ToList();
        // Rule icons are copied only when exactly four game params are selected; otherwise the
        // context keeps its existing values.
        if (fgameparams.Count == 4)
        {
            save.FirstRuleIcon = fgameparams[0].IconID;
            save.SecondRuleIcon = fgameparams[1].IconID;
            save.ThirdRuleIcon = fgameparams[2].IconID;
            save.FourthRuleIcon = fgameparams[3].IconID;
        }

        // Collect all dead events:
        GC.Collect();
        GameModelProvider.GetGameModel().AllEvents.CollectDeadEvents();
        // Set to null before serialization, and it stays null in the live model afterwards.
        GameModelProvider.GetGameModel().AllEvents.map["MapGenerator"] = null;
        
        // Serializing the game itself
        string gameData = GameModelProvider.SerializeGameModel();
        // Passes the Save wrapped by the context, so the metadata written includes every field set
        // above.
        SaveToPlayerPrefs(save.save, gameData); 
    }

    /// <summary>
    /// Removes the autosave handler before the scene changes. Async map loading is switched on only
    /// around InstantiateNewGame, and the next map load is then flagged as async.
    /// </summary>
    public static void NewGame()
    {
		Global.CreateLoaderHint();

        GameWasLoaded = false;
        EffectQueue.QueueFinished -= GameController.Autosave;
        ActivateLoader();
        MainController.KeepProgress = true;
        GameModelProvider.LoadMapsAsync = true;
        GameModelProvider.InstantiateNewGame();
        GameModelProvider.LoadMapsAsync = false;
        MainController.LoadMapAsync = true;
        MainController.SwitchScene("Game Scene");
    }

    /// <summary>
    /// Uses the same teardown as NewGame, but returns to the menu scene without building a model.
    /// </summary>
    public static void Exit()
    {
		Global.CreateLoaderHint();

        GameWasLoaded = false;
        EffectQueue.QueueFinished -= GameController.Autosave;
        ActivateLoader();
        MainController.KeepProgress = true;
        MainController.SwitchScene("Menu Scene");
    }


    /// <summary>
    /// Instance may find or create the loader from its prefab; a null result is simply ignored.
    /// </summary>
    static void ActivateLoader()
    {
        LoaderController ldr = LoaderController.Instance;
        if (ldr != null)
            ldr.gameObject.SetActive(true);
    }

	#endregion

	#region UI Handlers
	
	/// <summary>
	/// Runs the configured restart function through the game's "Functions" event instead of calling
	/// NewGame directly.
	/// </summary>
	public void NewGameMenu()
	{
        var model = GameContext.Current;
        model.Events["Functions"].SafeCall((GlobalConfig.Instance).GenerateScoresScreenRestart);
	}
	public void LoadGameMenu(SaveContext save)
	{
		LoadGame(save);
	}

    void OnDestroy()
    {
        {
            // GetInstanceSafe returns only the cached loader, so teardown never searches for or
            // creates one.
            LoaderController ldr = LoaderController.GetInstanceSafe();
            if (ldr != null)
                MainController.RemoveLoadingListener(ldr.OnLoadProgress);
        }
    }


    public void SaveGameMenu(SaveContext save)
	{
		SaveGame(save);
	}

	public void ExitMenu()
	{
		Exit();
	}
	
	#endregion

}
