/*
 * Sets up and drives a game session in a scene. Awake creates the shared GameContext and stores it
 * and this controller in static fields, so other objects can reach them from their own Start.
 * Start binds the turn panel, builds the GameEventController, handles a fresh game's opening,
 * reports analytics and then starts AfterStart. Update does nothing until AfterStart sets
 * Initialized. After that it runs pending event updates and handles hotkeys. Turn advances the
 * game one turn, with event steps both before and after the context's turn. SwitchMap swaps
 * between the "city" map and the Egypt map and keeps a camera position for each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Replaced on every Awake, so CurrentGameContext() returns the context of the most recently
    /// awakened controller.
    /// </summary>
    private static GameContext _currentGameContext;
    private static GameController _gameController;

    // Game Event Controller
    private GameEventController gameEventController;

    public NextTurnPanelView TurnView;

    public bool Initialized { get; private set; }

    /// <summary>
    /// Set in Start. Update clears it and returns on the first frame after Initialized, so event
    /// updates begin one frame later.
    /// </summary>
    private bool firstRun;

    private AsyncOperation unloadAssetsOperation;

    public GameObject MobileInputController;

    /// <summary>
    /// A zero position means no city camera position has been saved yet. SwitchMap then looks at
    /// Global.StartCell instead of this stored position.
    /// </summary>
    private Vector2 _lastCityCameraPosition = Vector2.zero;
    private float _lastCityZoom = -1;

    /// <summary>
    /// Works like the city fields. Zero means look at Global.EgyptCell when switching to Egypt.
    /// </summary>
    private Vector2 _lastEgyptCameraPosition = Vector2.zero;
    private float _lastEgyptZoom = -1;
    
    /// <summary>
    /// Start of the current turn's timing. Turn reports the elapsed seconds as "level_time" and
    /// then resets it.
    /// </summary>
    private System.DateTime _levelStartTime;

    public static GameContext CurrentGameContext()
    {
        return _currentGameContext;
    }

    public static GameController CurrentGameController()
    {
        return _gameController;
    }

    private void Awake()
    {
        // The context is created and initialised in Awake, before any Start runs, because Start
        // and other scripts read it through the static accessors.
        _currentGameContext = new GameContext();

        _gameController = this;
        
        // Init static data
        _currentGameContext.Init();
    }


    // Use this for initialization
    private void Start()
    {
        _levelStartTime = System.DateTime.Now;
        IconProvider.Init();

        firstRun = true;

        Initialized = false;

        // The panel is bound and subscribed to OnTurn before any events run, so turn changes made
        // during setup reach it.
        TurnView.BindWith(_currentGameContext);

        _currentGameContext.OnTurn += TurnView.OnTurn;

        // Game Event Controller
        gameEventController = new GameEventController(GameEventProvider.GetAllEvents());
        // Fills the waiting list from events whose saved state is Waiting. AfterStart later
        // decides which of them can start.
        gameEventController.InitEvents();

        Global.InitGlobal();

        _currentGameContext.RestoreCellTasks();

        // Show First Event
        if (_currentGameContext.Turn == 1 && !GameStateController.GameWasLoaded)
        {
            // Runs only for a new game on turn 1, not for a loaded save. It queues a camera jump
            // to the start cell, explores that cell, queues a 0.1-second delay effect and queues
            // the "init" event.
            EffectQueue.AddAction(delegate {
                MapDragController mdc = FindObjectOfType<MapDragController>();
                mdc.LookToImmediately(GameContext.Current.City.Cells[Global.StartCell], "city");
            });
            GameContext.Current.City.Cells[Global.StartCell].Explore();

            EffectQueue.Add(new GameEvent {sortingOrder = -1},() =>
                Delay());
            // The Single variant queues "init" only while that event still has its default state,
            // so it is not queued twice.
            gameEventController.AddEventToQueueSingle("init");
        }
        // Called directly so the panel shows the current turn even though no turn has been played.
        TurnView.OnTurn();

        // Event start checks are deferred to this coroutine. Until it finishes, Initialized stays
        // false and Update returns early.
        StartCoroutine(AfterStart());

        Events.Globals globals = GameContext.Current.Events["globals"] as Events.Globals;

        UnityEngine.Analytics.Experimental.AnalyticsEvent.GameStart(new Dictionary<string, object>
        {
            {"isDemo", GlobalConfig.Instance.Demo},
            {"tutorialOn", globals.tutorial_mode}
        }); 
        
        // First throws if no selected bonus exists in a column, so each of columns 1 to 4 must
        // have a selected entry.
        string mode = GameContext.Current.Bonuses.First(x => x.Value.Column == 1 && x.Value.Selected).Key;
        string freedom = GameContext.Current.Bonuses.First(x => x.Value.Column == 2 && x.Value.Selected).Key;
        string abundance = GameContext.Current.Bonuses.First(x => x.Value.Column == 3 && x.Value.Selected).Key;
        string gods = GameContext.Current.Bonuses.First(x => x.Value.Column == 4 && x.Value.Selected).Key;
        UnityEngine.Analytics.Experimental.AnalyticsEvent.Custom("Selected bonus", new Dictionary<string, object>
        {
            {"Bonus1", mode},
            {"Bonus2", freedom},
            {"Bonus3", abundance},
            {"Bonus4", gods}
        });
        
        // The same four variables are reused to hold the selected game parameter in each column.
        mode = GameContext.Current.GameParams.First(x => x.Value.Column == 1 && x.Value.Selected).Key;
        freedom = GameContext.Current.GameParams.First(x => x.Value.Column == 2 && x.Value.Selected).Key;
        abundance = GameContext.Current.GameParams.First(x => x.Value.Column == 3 && x.Value.Selected).Key;
        gods = GameContext.Current.GameParams.First(x => x.Value.Column == 4 && x.Value.Selected).Key;
        UnityEngine.Analytics.Experimental.AnalyticsEvent.Custom("Selected game params", new Dictionary<string, object>
        {
            {"Mode", mode},
            {"Freedom", freedom},
            {"Abundance", abundance},
            {"Gods", gods}
        });

        MapDragController.DragWithJoystick = GlobalState.Instance.DragWithJoystick;
        // The on-screen joystick object is shown only when joystick dragging is on.
        MobileInputController.SetActive(MapDragController.DragWithJoystick);
        
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Serves as the coroutine body of the sortingOrder -1 effect that Start queues for a new game.
    /// It only waits 0.1 seconds.
    /// </summary>
    IEnumerator Delay()
    {
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// The order matters. Waiting events that can start are begun first, and only then is the
    /// controller bound as a view. Active events are stepped on turn 1, subscribers are notified,
    /// and last of all Initialized is set.
    /// </summary>
    IEnumerator AfterStart()
    {
        // Check for EventTrigger
        yield return gameEventController.CheckEvents();
        // Bind to context
        gameEventController.BindWith(_currentGameContext);
        
        if (GameContext.Current.Turn == 1)
        {
            gameEventController.Step();
        }
        
        _currentGameContext.NotifySubscribers();

        Initialized = true;

        yield return null;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!Initialized)
            return;

        if (firstRun)
        {
            firstRun = false;
            return;
        }

        // IsDirty is false while an update is already running, so this does not stack concurrent
        // UpdateEvents coroutines.
        if (gameEventController.IsDirty)
        {
            StartCoroutine(gameEventController.Update());
        }

        if (Input.GetKeyUp(KeyCode.F5))
 	    {
 	       GameStateController.Quicksave();
 	    }

        if (Input.GetKeyUp(KeyCode.F9))
 	    {
 	       GameStateController.Quickload();
 	    }

        // GetKey is true on every frame the key is held, so a camera jump to the start cell is
        // queued on each of those frames.
        if (Input.GetKey(KeyCode.Tab))
        {
            EffectQueue.AddAction(delegate
            {
                MapDragController.Instance.LookToImmediately(
                    GameContext.Current.FindCell(Global.StartCell), "city", 1);
            });
        }
    }

    /// <summary>
    /// Time of the last accepted Turn call. For example, after an accepted click at 10.0 s, calls
    /// before 13.0 s return at once.
    /// </summary>
    private float _turnClickAt = 0f;

    public void Turn()
    {
        if(_turnClickAt + 3 > Time.time)  // avoid spamming endturn
            return;
        _turnClickAt = Time.time;
    
        // Step events
        gameEventController.LaterStep();
        // Check finished events
        gameEventController.CheckFinished();

        // The context turn and the society turn run inside Begin/EndTurnMode. Before them, events
        // do their late step and finished events are closed. After them, finished events are
        // checked again and active events step.
        Context.BeginTurnMode();

        _currentGameContext.NextTurn();
        // End Turn
        SocietyController.Instance.Turn();
        // AfterTurn

        Context.EndTurnMode();

        // Check finished events
        gameEventController.CheckFinished();
        // Step events
        gameEventController.Step();

        EffectIconAreaViewGui.HideAllTooltips();

        // Autosave runs once the effect queue drains, after this turn's effects. It removes
        // itself, so it is subscribed again on each turn.
        EffectQueue.QueueFinished += Autosave;

        // Analytics
        UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelComplete((_currentGameContext.Turn - 1).ToString(), new Dictionary<string, object>() {
            {"level_time", (int)(System.DateTime.Now - _levelStartTime).TotalSeconds},
            {"population", _currentGameContext.Population},
            {"populationLimit", _currentGameContext.PopulationLimit},
            {"populationLimitDelta", _currentGameContext.PopulationLimit - _currentGameContext.Population}
        });

        // The values are labelled with Turn - 1, the same number the LevelComplete event above
        // uses, and then a level is started under the current Turn.
        UnityEngine.Analytics.Experimental.AnalyticsEvent.Custom("Turn resources", new Dictionary<string, object>() {
            {"turn", _currentGameContext.Turn - 1},
            {"food", _currentGameContext.ResourcesContext["food"].Count.ToDecimalSafe()},
            {"production", _currentGameContext.ResourcesContext["production"].Count.ToDecimalSafe()},
            {"luxury", _currentGameContext.ResourcesContext["luxury"].Count.ToDecimalSafe()},
            {"army", _currentGameContext.ResourcesContext["army"].Count.ToDecimalSafe()},
            {"culture", _currentGameContext.ResourcesContext["culture"].Count.ToDecimalSafe()},
            {"authority", _currentGameContext.ResourcesContext["authority"].Count.ToDecimalSafe()}
        });

        UnityEngine.Analytics.Experimental.AnalyticsEvent.LevelStart(_currentGameContext.Turn, null);
        
        _levelStartTime = System.DateTime.Now;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Converts the AutosaveFrequency setting into a turn interval and saves when Turn is a
    /// multiple of it. Unknown values use 5. When the "start_random_freewill" bonus is not
    /// selected, the interval becomes 10 whatever the setting, even Never. For example, with
    /// EveryTurn and no freewill bonus, saves happen on turns 10, 20 and so on.
    /// </summary>
    public static void Autosave() {
        int interval = 0;

        switch (GlobalState.Instance.AutosaveFrequency) {
            case AutosaveFreq.Never:
                break;
            case AutosaveFreq.EveryTurn:
                interval = 1;
                break;
            case AutosaveFreq.Every2Turns:
                interval = 2;
                break;
            case AutosaveFreq.Every5Turns:
                interval = 5;
                break;
            case AutosaveFreq.Every10Turns:
                interval = 10;
                break;
            case AutosaveFreq.Every20Turns:
                interval = 20;
                break;
            default:
                interval = 5;
                break;
        }

        if (!GameController.CurrentGameContext().Bonuses["start_random_freewill"].Selected) {
            interval = 10;
        }

        // An interval of 0 (Never, when the freewill bonus is selected) skips saving.
        if (interval > 0 && _currentGameContext.Turn % interval == 0) {
            GameStateController.Autosave();
        }

        EffectQueue.QueueFinished -= Autosave;
    }

    public void SwitchToEgypt()
    {
        _currentGameContext.SwitchToEgypt();
    }

    /// <summary>
    /// Waits for the end of the frame before switching. SwitchMap queues this through EffectQueue,
    /// so the switch happens in order with other effects.
    /// </summary>
    private IEnumerator SwitchToEgyptAsync()
    {
        yield return new WaitForEndOfFrame();
        _currentGameContext.SwitchToEgypt();
        yield return null;
    }

    public void SwitchToCity()
    {
        _currentGameContext.SwitchToCity();
    }

    public IEnumerator SwitchToCityAsync()
    {
        yield return new WaitForEndOfFrame();
        _currentGameContext.SwitchToCity();
        yield return null;
    }

    /// <summary>
    /// Saves the camera position and zoom of the map being left, then queues the async switch. It
    /// pans to the saved view of the target map, or to that map's default cell if nothing is saved
    /// yet. Going back to the city also sets the globals flag TutorialEgyptMapCompleted.
    /// </summary>
    public void SwitchMap()
    {
        if (_currentGameContext.GetCurrentMapContext().Name == "city")
        {
            _lastCityCameraPosition = MapDragController.Instance.CameraCurrentPosition;
            _lastCityZoom = MapDragController.Instance.CameraCurrentZoom;
            EffectQueue.Add(SwitchToEgyptAsync);
            if (_lastEgyptCameraPosition == Vector2.zero)
            {
                MapDragController.Instance.LookToAsync(GameContext.Current.FindCell(Global.EgyptCell));
            }
            else
            {
                MapDragController.Instance.LookToAsync(_lastEgyptCameraPosition, _lastEgyptZoom);
            }
        }
        else
        {
            _lastEgyptCameraPosition = MapDragController.Instance.CameraCurrentPosition;
            _lastEgyptZoom = MapDragController.Instance.CameraCurrentZoom;
            EffectQueue.Add(SwitchToCityAsync);
            if (_lastCityCameraPosition == Vector2.zero)
            {
                MapDragController.Instance.LookToAsync(GameContext.Current.FindCell(Global.StartCell));
            }
            else
            {
                MapDragController.Instance.LookToAsync(_lastCityCameraPosition, _lastCityZoom);
            }

            GameContext.Current.Events["globals"].Set("TutorialEgyptMapCompleted", true);
        }
    }

    /// <summary>
    /// Turns on the full-version flags and turns off demo mode in the global state and config.
    /// </summary>
    public static void OnGamePurchase() {
        GlobalState.Instance.FullVersion = true;
        GlobalConfig.Instance.StoryDlcEnabled = true;
        GlobalConfig.Instance.CanPlayAfterWin = true;
        GlobalConfig.Instance.Demo = false;
    }
}
