/*
 * A singleton that persists across scenes and runs scene changes as a state machine, one step per
 * frame. Update calls the handler for the current sceneState, and each handler moves it on: Reset,
 * then the loading scene, an async load of the target, unloading unused assets, Postload, Ready
 * and Run. While in Run, a nextSceneName that differs from the current scene starts the cycle
 * again. Static helpers request switches, allow the pending scene to activate, report whether the
 * loader can hide, and manage progress and scene-loaded listeners. Awake also applies fixed low
 * quality settings and loads GlobalConfig from the Config asset if it is not yet loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = System.Random;

public class MainController : MonoBehaviour
{
    public delegate void LoadingProgressDelegate(float p);

    public delegate void SceneLoadedDelegate(Scene arg0, LoadSceneMode arg1);

    /// <summary>
    /// Set in Awake. Most static members use it without a null check, so they throw if called
    /// before it is set.
    /// </summary>
    private static MainController mainController;

    public TextAsset Config;
    private string currentSceneName;
    private string nextSceneName;
    private AsyncOperation resourceUnloadTask;
    private AsyncOperation sceneLoadTask;
    /// <summary>
    /// Index into updateDelegates. Its values follow the order of SceneState.
    /// </summary>
    private int sceneState;
    private UpdateDelegate[] updateDelegates;
    public PostProcessingProfile postProcessingProfile;
    private DateTime _sessionStartTime;
    private static bool _messagePackRegistered;
    public static bool KeepProgress;
    public static float PreloadingProgress;
    public static bool LoadMapAsync;
    private bool _loaded;

    private delegate void UpdateDelegate();

    private event LoadingProgressDelegate LoadingProgressEvent;
    private event SceneLoadedDelegate SceneLoaded;

    public static string CurrentScene
    {
        get { return mainController.currentSceneName; }
    }

    /// <summary>
    /// Clearing currentSceneName makes the Run check see a difference even when the target is the
    /// current scene, so that scene is loaded again. Does nothing before Awake.
    /// </summary>
    public static void SwitchScene(string nextSceneName)
    {
        if (mainController != null)
        {
            mainController.currentSceneName = string.Empty;
            mainController.nextSceneName = nextSceneName;
        }
    }

    /// <summary>
    /// Jumps straight to state 2 (Preload), skipping Reset and the loading scene. A request for the
    /// scene that is already current is ignored, and this check is case-sensitive, unlike the one
    /// in Run.
    /// </summary>
    public static void SwitchSceneImmediately(string nextSceneName)
    {
        if (mainController != null && mainController.currentSceneName != nextSceneName)
        {
            mainController.nextSceneName = nextSceneName;
            mainController.sceneState = 2;
        }
    }

    /// <summary>
    /// Lets the held-back async load finish, which Load waits for before it can reach Unload.
    /// </summary>
    public static void CanActivate()
    {
        if (mainController.sceneLoadTask != null)
        {
            mainController.sceneLoadTask.allowSceneActivation = true;
        }
    }

    /// <summary>
    /// Returns true only when there is no load task, or the task was allowed to activate and is
    /// done, and no async map load is pending.
    /// </summary>
    public static bool HideLoader()
    {
        if (mainController.sceneLoadTask != null)
        {
            if (!(mainController.sceneLoadTask.allowSceneActivation && mainController.sceneLoadTask.isDone)) return false;    
        }
        if (LoadMapAsync) return false;
        return true;
    }

    private void Awake()
    {
        // A second instance destroys its own GameObject, so only the first controller stays across
        // scene loads.
        if (mainController != null)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        _sessionStartTime = DateTime.Now;
        GlobalState.Instance.SessionNumber++;
        
        // vSync is turned off because Unity ignores targetFrameRate while vSyncCount is above 0.
        Application.targetFrameRate = 30;
        QualitySettings.vSyncCount = 0;

        QualitySettings.SetQualityLevel(0);
        QualitySettings.antiAliasing = 0;
        QualitySettings.shadows = ShadowQuality.Disable;
        SettingsController.ApplyAnisotropic(0);
        postProcessingProfile.antialiasing.enabled = false;

        mainController = this;

        // The order must match SceneState, because Update uses sceneState as an index into this
        // array. Count has no entry.
        updateDelegates = new UpdateDelegate[]
        {
            UpdateSceneReset,
            UpdateSceneLoadingScene,
            UpdateScenePreload,
            UpdateSceneLoad,
            UpdateSceneUnload,
            UpdateScenePostload,
            UpdateSceneReady,
            UpdateSceneRun
        };

        // Starts in Postload with an empty target. The first frames set currentSceneName to empty
        // and pass through Ready to Run without loading anything.
        nextSceneName = string.Empty;
        sceneState = (int) SceneState.Postload;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // A config that is already loaded is kept, so Config is only read when no config is loaded
        // yet.
        if (Config != null && !GlobalConfig.ConfigLoaded())
            GlobalConfig.Instance = JsonConvert.DeserializeObject<GlobalConfig>(Config.text);

        SpriteProvider.InitAll();
    }

    /// <summary>
    /// Clears the static reference as well as destroying the object, so a controller created after
    /// this is not destroyed as a duplicate in Awake.
    /// </summary>
    public static void ReloadMainMenu()
    {
        if (mainController != null)
        {
            Destroy(mainController.gameObject);
            mainController = null;
        }
        SceneManager.LoadScene("main");
    }

    private void Start()
    {
        if (GlobalState.Instance.FullVersion)
        {
            var mainMenu = MainMenuController.Instance;
            if (mainMenu != null)
            {
                mainMenu.OnPurchase();
            }
            else
            {
                GameController.OnGamePurchase();
            }
        }
        else if (GlobalState.Instance.FirstRun)
        {
            var purchaser = Assets.Utils.Purchaser.Instance;
            if (purchaser != null)
            {
                purchaser.RestorePurchases();
            }
        }
    }

    protected void Update()
    {
        if (updateDelegates[sceneState] != null)
            updateDelegates[sceneState]();
        // Forces a garbage collection every 30th frame, which is about once a second at the 30 fps
        // target. GC here is System.GC.
        if (Time.frameCount%30 == 0)
        {
            GC.Collect();
        }
    }

    private void UpdateSceneReset()
    {
        sceneState = (int) SceneState.LoadingScene;
    }

    private void UpdateSceneLoadingScene()
    {
        // Switches to the loading scene and moves on to Preload in the same frame, then asks Unity
        // to unload unused assets.
        SceneManager.LoadScene("Loading Scene");
        sceneState = (int) SceneState.Preload;
        Resources.UnloadUnusedAssets();
    }

    private void UpdateScenePreload()
    {
        // Resets _loaded so that UpdateSceneLoad starts the Load coroutine exactly once per cycle.
        _loaded = false;
        KeepProgress = false;
        sceneState = (int) SceneState.Load;
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        sceneLoadTask.allowSceneActivation = true;
        if (SceneLoaded != null)
            SceneLoaded(arg0, arg1);
    }

    /// <summary>
    /// Loads the maps first if requested, then starts the target scene with activation held back.
    /// Unity keeps progress at 0.9 and isDone false until allowSceneActivation is set to true, for
    /// example by CanActivate. Until then the loop keeps reporting progress, and only after that
    /// does it move to Unload.
    /// </summary>
    private IEnumerator Load()
    {
        if (LoadMapAsync)
        {
            yield return StartCoroutine(LoadMap());
            LoadMapAsync = false;
        }
        sceneLoadTask = SceneManager.LoadSceneAsync(nextSceneName);
        sceneLoadTask.allowSceneActivation = false;
        while (!sceneLoadTask.isDone)
        {
            if (LoadingProgressEvent != null) LoadingProgressEvent(sceneLoadTask.progress);
            yield return null;
        }

        sceneState = (int) SceneState.Unload;
        yield return null;
    }

    /// <summary>
    /// Waits until at least 2 maps report loaded after the async initialisation has returned.
    /// </summary>
    IEnumerator LoadMap()
    {
        Debug.Log("Loading maps...");
        yield return GameModelProvider.InitializeMapsAsync();
        while (GameModelProvider.LoadedMaps < 2) yield return null;
        Debug.Log("Maps loaded: " + GameModelProvider.LoadedMaps);
        yield return null;
    }

    /// <summary>
    /// Called every frame while in Load. The Load coroutine, not this method, moves sceneState on.
    /// </summary>
    private void UpdateSceneLoad()
    {
        if (!_loaded)
        {
            _loaded = true;
            StartCoroutine(Load());
        }
    }

    /// <summary>
    /// The first call starts an asset unload, and later calls wait for it to finish. Clearing the
    /// operation before moving to Postload lets the next cycle start a new one.
    /// </summary>
    private void UpdateSceneUnload()
    {
        if (resourceUnloadTask == null)
            resourceUnloadTask = Resources.UnloadUnusedAssets();
        else if (resourceUnloadTask.isDone)
        {
            resourceUnloadTask = null;
            sceneState = (int) SceneState.Postload;
        }
    }

    private void UpdateScenePostload()
    {
        // Storing the target as current is what lets the Run check see that the two names match.
        currentSceneName = nextSceneName;
        Resources.UnloadUnusedAssets();
        sceneState = (int) SceneState.Ready;
    }

    private void UpdateSceneReady()
    {
        Resources.UnloadUnusedAssets();
        sceneState = (int) SceneState.Run;
    }

    private void UpdateSceneRun()
    {
        // Case-insensitive. Any difference, including the empty name set by SwitchScene, sends the
        // state back to Reset.
        if (!currentSceneName.Equals(nextSceneName, StringComparison.OrdinalIgnoreCase))
            sceneState = (int) SceneState.Reset;
    }

    public static void AddLoadedListener(SceneLoadedDelegate del)
    {
        // Needs the controller to exist, since mainController is used without a null check.
        mainController.SceneLoaded += del;
    }

    public static void RemoveLoadedListener(SceneLoadedDelegate del)
    {
        // Any exception from removal is caught and ignored. This includes the null reference
        // thrown when no controller exists, since there is no null check here, unlike
        // RemoveLoadingListener.
        try
        {
            mainController.SceneLoaded -= del;
        }
        catch (Exception)
        {
        }
    }
    
    public static void AddLoadingListener(LoadingProgressDelegate del)
    {
        mainController.LoadingProgressEvent += del;
    }

    public static void RemoveLoadingListener(LoadingProgressDelegate del)
    {
        if (mainController == null) return;
        try
        {
            mainController.LoadingProgressEvent -= del;
        }
        catch (Exception)
        {
        }
    }

    private void OnApplicationQuit()
    {
        // Session time is sent as whole seconds, so a session of 125.7 seconds is sent as 125.
        AnalyticsEvent.Custom("Game quit",
            new Dictionary<string, object>()
            {
                {"time", (int) (DateTime.Now - _sessionStartTime).TotalSeconds},
                {"session", GlobalState.Instance.SessionNumber},
                {"lastTurn", GlobalState.Instance.LastTurn},
                {"lastSeenEvent", GlobalState.Instance.LastSeenEvent},
            });
    }

    /// <summary>
    /// Values double as indexes into updateDelegates, from Reset at 0 to Run at 7. Count is 8 and
    /// has no handler.
    /// </summary>
    private enum SceneState
    {
        Reset,
        LoadingScene,
        Preload,
        Load,
        Unload,
        Postload,
        Ready,
        Run,
        Count
    }
}
