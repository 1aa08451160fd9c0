/*
 * Tracks game events from waiting to active to ended. All events live in Map, which is stored on
 * the game model. Waiting events sit in a local list, and started events become GameEventContexts
 * in the current GameContext's ActiveEvents. Queueing an event marks the controller dirty.
 * GameController then runs Update, which starts waiting events that can begin, updates the active
 * ones and closes finished ones. When an event ends, its Next ids are queued. The constructor sets
 * the static Instance and binds the controller as a view to each live Context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class GameEventController : IContextView
{
	private bool isDirty;
	private static GameEventController _instance = null;
	
    public static GameEventController Instance
    {
        get { return _instance; }
    }

	public LazyEventDictionary Map
	{
		get { return GameModelProvider.GetGameModel().AllEvents; }
		set { GameModelProvider.GetGameModel().AllEvents = value; }
	}

	private GameContext gc;
	private List<GameEvent> waitingEvents;

	/// <summary>
	/// The length of the "Events." prefix that IsEventActive strips.
	/// </summary>
	private const int EventsLength = 7;
	
	public GameEventController(List<string> all_events)
	{
		_instance = this;

		// An empty model gets a new lazy dictionary. Otherwise, for example after a load, existing
		// entries are kept with their state and only names not yet present are loaded.
		if (GameModelProvider.GetGameModel().AllEvents.map.Count == 0)
		{
			Map = new LazyEventDictionary(all_events);
		}
		else
		{
			var map = Map;
			foreach(var evname in all_events)
			{
				if (!map.ContainsKey(evname))
					map.Add(GameEventProvider.LoadEvent(evname));
			}
		}
		
		isDirty = false;
		waitingEvents = new List<GameEvent>();
		gc = GameController.CurrentGameContext();
		foreach (WeakReference liveContext in Context.LiveContexts)
		{
		    // Dead weak references are skipped, so only contexts that still exist receive this
		    // view.
		    if (liveContext.IsAlive)
                BindWith(liveContext.Target as Context);
		}
	}

    public void Flush()
	{
		if (waitingEvents != null)
		    waitingEvents.Clear();
	}
	
	public void InitEvents()
	{
		foreach (GameEvent gameEvent in Map.Values)
		{
			if (gameEvent == null)
				continue;

			gameEvent.InitEvent();
			gameEvent.RestoreContexts();

			// Only events saved as Waiting are queued. Events in other states stay in Map
			// untouched.
			if (gameEvent.State == EventState.Waiting)
			{
				waitingEvents.Add(gameEvent);
			}
		}
	}
	
	/// <summary>
	/// A reusable buffer that holds the events that can start, so waitingEvents is not changed
	/// while it is being scanned.
	/// </summary>
	private List<GameEvent> _tmp = new List<GameEvent>();

	/// <summary>
	/// Makes two passes. The first collects waiting events whose CanWeStart is true. The second
	/// removes each one from the waiting list, adds it to the context as an active event and calls
	/// Begin. If the started event's ID matches the configured tutorial-done event, the tutorial is
	/// marked as passed.
	/// </summary>
	public IEnumerator CheckEvents()
	{
		_tmp.Clear();

		for (int i = 0; i < waitingEvents.Count; i++)
		{
			GameEvent evt = waitingEvents[i];
			if (evt.CanWeStart())
			{
				_tmp.Add(evt);
			}
		}

		for (int i = 0; i < _tmp.Count; i++ )
		{
			var evt = _tmp[i];
			waitingEvents.Remove(evt);
			GameEventContext ges = gc.AddActiveEvent(evt);
			ges.Begin();

			if (GlobalConfig.Instance.TutorialDoneEvent.Equals(ges.Event.ID)) {
                GlobalState.Instance.TutorialPassed = true;
                UnityEngine.Analytics.Experimental.AnalyticsEvent.TutorialComplete();
            }
		}
		
		yield return null;
	}
	
	public bool IsEventInQueue(string id)
	{
		return waitingEvents.Any(e => e.ID.Equals(id, StringComparison.Ordinal));
	}
	
	/// <summary>
	/// Logs an error and returns null, instead of throwing, when the id cannot be looked up.
	/// </summary>
	public GameEvent GetEvent(string id)
	{
		GameEvent result = null;
		try {
			result = Map[id];
        }
        catch {
			Debug.LogError("Wrong event ID: " + id);
		}
		return result;
	}
	
	public void Step()
	{
		foreach (var eventContext in gc.ActiveEvents)
		{
			eventContext.Step();
		}
	}
	public void LaterStep()
	{
		foreach (var eventContext in gc.ActiveEvents)
		{
			eventContext.LaterStep();
		}
	}
	
	/// <summary>
	/// Ended events are ended, removed from the context, and each id from their Next is queued.
	/// </summary>
	public void CheckFinished()
	{
		for (int j = 0; j < gc.ActiveEvents.Count; j++)
		{
			GameEventContext ec = gc.ActiveEvents[j];
			if (ec.IsEnded())
			{
				ec.End();
				gc.DeleteActiveEvent(ec);
				
				foreach (var nextEvId in ec.Next())
				{
					AddEventToQueue(nextEvId);
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike CheckFinished, this does not queue the event's Next ids.
	/// </summary>
	public void EndEvent(string eid) {
		GameEventContext ec = gc.ActiveEvents.Find((c) => {
			return c.Event.ID.Equals(eid);
		});
		if (ec == null) {
			Debug.LogError("Event not found: " + eid);
			return;
		}
		ec.End();
		gc.DeleteActiveEvent(ec);
	}

	/// <summary>
	/// Accepts ids with or without the "Events." prefix, so "Events.init" is treated as "init". It
	/// matches by model id, so clones of an event count as active too.
	/// </summary>
	public bool IsEventActive(string eId) {
		string id = eId;
		if (eId.StartsWith("Events.", StringComparison.Ordinal))
			id = eId.Substring(EventsLength);

		if (id == null)
			return false;

		if (Map.map.ContainsKey(id))
		{
			Guid modelId = Map[id].ModelID;
			return gc.ActiveEvents.Any(gec => gec.CheckModelId(modelId));
		}
		return false;
	}


    /// <summary>
    /// Does nothing if an event with this ID is active. The stored instance is queued at most once
    /// and recorded as run. The controller is marked dirty even when the id is unknown.
    /// </summary>
    public void AddEventToQueue(string eId)
    {
        if(GameContext.Current.ActiveEvents.Find(e => e.Event.ID.Equals(eId)) != null) {
            // Event already active
            return;
        }

		if (Map.ContainsKey(eId))
		{
			if (!waitingEvents.Contains(Map[eId]))
			{
				Map[eId].State = EventState.Waiting;
                waitingEvents.Add(Map[eId]);
                GameContext.Current.AddToWasRun(eId);
			}
		}
		else {
			Debug.LogError("Event not found: " + eId);
		}

		MarkDirty();
    }

    /// <summary>
    /// Queues the event only if it is null or its state is still the default one.
    /// </summary>
    public void AddEventToQueueSingle(string eId)
    {
        if (Map[eId] == null || Map[eId].State == default(EventState))
            AddEventToQueue(eId);
    }

    /// <summary>
    /// An empty id is ignored. If the stored instance is already waiting or active, a clone is
    /// queued with the cell, so the same event can run more than once at a time.
    /// </summary>
    public void AddEventToQueue(string eId, CellContext cell)
	{
		if (eId == null || eId.Equals(String.Empty))
			return ;

		if (Map.ContainsKey(eId))
		{
			if (!waitingEvents.Contains(Map[eId]) && !IsEventActive(eId))
			{
				waitingEvents.Add(Map[eId]);
                Map[eId].State = EventState.Waiting;
				Map[eId].CurrentCell = cell;
				GameContext.Current.AddToWasRun(eId);
            }
			else
			{
				GameEvent blank_ev = Map[eId].Clone();
                blank_ev.State = EventState.Waiting;
				GameContext.Current.AddEvent(blank_ev);
				blank_ev.CurrentCell = cell;
				waitingEvents.Add(blank_ev);
			}
		}

		MarkDirty();
	}

    /// <summary>
    /// Always queues a new clone bound to the cell and returns it. Returns null for an empty or
    /// unknown id.
    /// </summary>
    public GameEvent AddClonedEventToQueue(string eId, CellContext cell)
    {
        if (eId == null || eId.Equals(String.Empty))
            return null;
	
        if (Map.ContainsKey(eId))
        {
            GameEvent blank_ev = Map[eId].Clone();
            blank_ev.State = EventState.Waiting;
            GameContext.Current.AddEvent(blank_ev);
            blank_ev.CurrentCell = cell;
            waitingEvents.Add(blank_ev);
			MarkDirty();
            return blank_ev;
        }
        
        return null;
    }

	public void BindWith(IContext context)
	{
		context.SubscribeView(this);
	}

	public void RemoveBinding(IContext context)
	{
		context.UnsubscribeView(this);
	}

	public void MarkDirty()
	{
		isDirty = true;
	}
	
	private int _eventCount;
	private readonly WaitForSeconds _updateDelay = new WaitForSeconds(0.1f);
	/// <summary>
	/// Records the waiting count, runs UpdateEvents and waits 0.1 s. The controller stays dirty
	/// only if the count changed. For example, 3 waiting before and 2 after keeps it dirty for
	/// another pass.
	/// </summary>
	public IEnumerator Update()
    {
        if (isDirty && !_updateInProgress)
        {
            _eventCount = waitingEvents.Count;
			yield return UpdateEvents();
            yield return _updateDelay;
            isDirty = !(_eventCount == waitingEvents.Count);
        }
        
        yield return null;
    }

	public bool IsDirty
	{
		get { return isDirty && !_updateInProgress; }
	}
	
	private bool _updateInProgress;
	/// <summary>
	/// The in-progress flag makes IsDirty report false during the run. The second CheckEvents
	/// starts events that were queued by events finishing in this same pass.
	/// </summary>
	private IEnumerator UpdateEvents()
	{
        _updateInProgress = true;
		
		yield return CheckEvents();

		for (int i = 0; i < gc.ActiveEvents.Count; i++)
        {
			var eventContext = gc.ActiveEvents[i];
            eventContext.Update();
        }
        CheckFinished();
		
		yield return CheckEvents();

        yield return null;

		_updateInProgress = false;
	}
}
