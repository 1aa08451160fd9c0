/*
 * Base class for scripted game events with a lifecycle. DoBegin sets State to Run and calls Begin,
 * DoStep calls Step and counts Duration down, IsEnded reports true once Duration is zero or below,
 * and DoEnd calls End and then sets State to Finished. Subclasses override these hooks, and
 * reflection helpers let callers invoke methods and read or write fields by name. Shared state is
 * reached through GameContext.Current. UI and LM stay null until InitEvent runs. WeakEventWrapper
 * refers to an event without keeping it alive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using ReflectionCompare;

public class WeakEventWrapper
{
    /// <summary>
    /// A weak reference lets the event be garbage collected while the wrapper still exists. ID is
    /// kept as a string so the error log can name an event that is gone.
    /// </summary>
    private readonly WeakReference eventReference;
    private readonly string ID;

    public WeakEventWrapper(GameEvent gameEvent)
    {
        eventReference = new WeakReference(gameEvent);
        ID = gameEvent.ID;
    }

    public GameEvent Get()
    {
        // The event can be collected between the IsAlive check and the read of Target, so callers
        // must still check the result for null.
        if (eventReference.IsAlive)
        {
            return eventReference.Target as GameEvent;
        }
        Debug.LogError("Null references to event: " + ID);
        return null;
    }
}

public class GameEvent : Model, IQueueLocker
{
    /// <summary>
    /// Used by the generic SafeCall overloads so they also find non-public instance methods. The
    /// non-generic SafeCall uses the default lookup, which finds public methods only.
    /// </summary>
    [JsonIgnore] private static readonly BindingFlags bindingFlags =
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;

    public string ID;
    public EventState State;
    /// <summary>
    /// Not saved. The constructor sets it to 0, so it starts again at 0 after a load.
    /// </summary>
    [JsonIgnore] public int RefsCount;
    public int Duration;

    private string _currentCellId;

    [JsonIgnore] private UIProxy uiProxy;
    [JsonIgnore] private LMWrapper lmWrapper;
    [JsonIgnore] private SoundSystem soundSystem;
    [JsonIgnore] private readonly EffectProxy _effectProxy;

    [JsonConstructor]
    public GameEvent()
    {
        soundSystem = new SoundSystem();
        _effectProxy = new EffectProxy();
        // ID is the runtime type's full name with a leading "Events." removed. For example,
        // Events.Flood becomes "Flood", while Other.Flood stays "Other.Flood".
        ID = GetType().ToString();
        {
            const string eventsPrefix = "Events.";
            ID = ID.IndexOf(eventsPrefix) == 0 ? ID.Substring(eventsPrefix.Length) : ID;
        };
        // Because -1 is at most 0, IsEnded is true from the start unless a subclass sets a
        // positive Duration.
        Duration = -1;
        State = EventState.Off;
        RefsCount = 0;
    }

    [JsonIgnore]
    public bool Finished
    {
        // A cleared event counts as finished too, so ReleaseData also makes this return true.
        get { return State == EventState.Finished || State == EventState.Cleared; }
    }

    [JsonIgnore]
    public CellContext CurrentCell
    {
        // Looks the cell up by its stored id on every read, so only the id is kept between reads.
        get { return GC.FindCell(_currentCellId); }
        set
        {
            _currentCellId = value != null ? value.ID : null;
        } 
    }

    protected void Log(string message)
    {
    }

    /// <summary>
    /// Must run before UI or LM are used, and before PlaySoundInQueue is called.
    /// </summary>
    public void InitEvent()
    {
        uiProxy = new UIProxy(this);
        lmWrapper = new LMWrapper();
    }

    public void ReleaseData()
    {
        State = EventState.Cleared;
    }

    public virtual bool CanWeStart()
    {
        return true;
    }

    public virtual bool Good()
    {
        return false;
    }

    public virtual bool CanBeUnloaded()
    {
        return true;
    }

    /// <summary>
    /// State becomes Run before Begin is called, so Begin already sees the event as running.
    /// </summary>
    public virtual void DoBegin()
    {
        Log("Begin of " + ID);
        State = EventState.Run;
        Begin();
    }

    public virtual void Begin()
    {
    }

    /// <summary>
    /// Step runs before the countdown, and Duration only drops while it is positive. For example,
    /// Duration 2 becomes 1 and then 0 over two calls, and then IsEnded returns true. Values of 0
    /// or -1 never change.
    /// </summary>
    public virtual void DoStep()
    {
        Step();
        if (Duration > 0)
            Duration--;
    }

    public virtual void Step()
    {
    }

    public virtual void LaterStep()
    {
    }

    public virtual void Update()
    {
    }

    public virtual bool IsEnded()
    {
        if (Duration <= 0)
            return true;
        return false;
    }

    /// <summary>
    /// End runs while State still holds its old value. Finished is set only after End returns.
    /// </summary>
    public virtual void DoEnd()
    {
        Log("End of " + ID);
        End();
        State = EventState.Finished;
    }

    public virtual void End()
    {
    }

    public virtual List<string> Next()
    {
        return new List<string>();
    }

    /// <summary>
    /// Uses the default lookup for public methods and discards any return value. The method must
    /// take no parameters, and several public overloads with the same name make GetMethod throw.
    /// </summary>
    public void SafeCall(string methodName)
    {
        if (string.IsNullOrEmpty(methodName)) return;
        var methodInfo = GetType().GetMethod(methodName);
        if (methodInfo != null)
        {
            methodInfo.Invoke(this, null);
        }
        else
        {
            Debug.LogError(ID + ": Can't find method " + methodName);
        }
    }

    public T SafeCall<T>(string methodName)
    {
        if (string.IsNullOrEmpty(methodName)) return default(T);
        // Instance methods, private ones too. A missing method gives default(T), and a wrong return type
        // throws on the cast.
        var methodInfo = GetType().GetMethod(methodName, bindingFlags);
        if (methodInfo != null)
        {
            return (T) methodInfo.Invoke(this, null);
        }
        Debug.LogError(ID + ": Can't find method " + methodName);
        return default(T);
    }

    /// <summary>
    /// The parameters go to Invoke in order, so their number and types must match the target
    /// method's signature.
    /// </summary>
    public T SafeCall<T>(string methodName, params object[] parameters)
    {
        if (string.IsNullOrEmpty(methodName)) return default(T);
        var methodInfo = GetType().GetMethod(methodName, bindingFlags);
        if (methodInfo != null)
        {
            return (T) methodInfo.Invoke(this, parameters);
        }
        Debug.LogError(ID + ": Can't find method " + methodName);
        return default(T);
    }

    /// <summary>
    /// Only public fields are found. Convert.ChangeType converts the value, so for example the
    /// string "5" can fill an int field. A value that cannot be converted throws, and so does null
    /// for a value-type field.
    /// </summary>
    public void Set(string key, object value)
    {
        var field = GetType().GetField(key);
        if (field != null)
        {
            field.SetValue(this, Convert.ChangeType(value, field.FieldType));
            return;
        }
        Debug.LogError(ID + ": Can't find key " + key);
    }

    /// <summary>
    /// Casts without converting, so T must match the field's stored type. Reading an int field as
    /// long throws.
    /// </summary>
    public T Get<T>(string key)
    {
        var field = GetType().GetField(key);
        if (field != null)
        {
            return (T) field.GetValue(this);
        }
        Debug.LogError(ID + ": Can't find key " + key);
        return default(T);
    }

    public void RestoreContexts()
    {
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares the UI proxy, LM wrapper, sound system and
    /// effect proxy objects with the original.
    /// </summary>
    public GameEvent Clone()
    {
        return MemberwiseClone() as GameEvent;
    }

    /// <summary>
    /// Orders by sortingOrder, lowest first. other must not be null.
    /// </summary>
    public int CompareTo(IQueueLocker other)
    {
        return sortingOrder.CompareTo(other.sortingOrder);
    }

    /// <summary>
    /// These three look up global state by ID on every read instead of storing a value.
    /// </summary>
    [DoNotCompare]
    [JsonIgnore]
    public bool IsRun
    {
        get { return GameEventController.Instance.IsEventActive(ID); }
    }

    [DoNotCompare]
    [JsonIgnore]
    public bool IsEnd
    {
        get { return GameContext.Current.WasEventEnded(ID); }
    }

    [DoNotCompare]
    [JsonIgnore]
    public bool WasRun
    {
        get { return GameContext.Current.WasEventRun(ID); }
    }

    [JsonIgnore]
    public GameContext GC
    {
        get { return GameContext.Current; }
    }

    [JsonIgnore]
    public UIProxy UI
    {
        get { return uiProxy; }
    }

    [JsonIgnore]
    public LMWrapper LM
    {
        get { return lmWrapper; }
    }

    [JsonIgnore]
    public SoundSystem SS
    {
        get { return soundSystem; }
    }

    [JsonIgnore]
    public EffectProxy EF
    {
        get
        {
            return _effectProxy;
        }
    }

    public int sortingOrder { get; set; }

    protected void RewardAchieve(string achiveId)
    {
        SteamWrapper.SetAchievement(achiveId);
    }

    protected void SetStat(string statID, int someValInc)
    {
        SteamWrapper.SetStat(statID, someValInc);
    }

    /// <summary>
    /// Hands playback to UI.ExecuteInQueue as a lambda instead of playing it directly. UI is null
    /// before InitEvent, so calling this earlier throws.
    /// </summary>
    public void PlaySoundInQueue(EventSoundType soundType, bool switchMusic = true, bool forceStart = false)
    {
        UI.ExecuteInQueue(() => { SS.PlayInQueue(soundType, switchMusic, forceStart); });
    }
}
