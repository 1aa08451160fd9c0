/*
 * Wraps one GameEvent so that each lifecycle call, state change or field write on it is followed
 * by NotifySubscribers, keeping listeners of this context in step with the event. Construction
 * increments the event's RefsCount and the finalizer decrements it, so the count tracks live
 * wrappers. End also sets Duration to -1 and records the event ID with the current GameContext.
 */
using System;
using System.Collections.Generic;

public class GameEventContext : Context {
	private GameEvent _event;
	
	public GameEventContext(GameEvent e){
		_event = e;
		// LazyEventDictionary.CollectDeadEvents unloads a finished event only while this count is
		// zero, so a live wrapper keeps its event loaded.
		_event.RefsCount ++;
	}
	
	public GameEvent Event{
		get{return _event;}
	}
	
	public bool Finished{
		get{return _event.Finished;}
	}

    public EventState State
    {
		get{return _event.State; }
        set { _event.State = value; NotifySubscribers(); }
    }
	
	public int Duration{
		get { return _event.Duration; }
	}
	
	public void Begin(){
		_event.DoBegin();
		NotifySubscribers();
	}
	public void Update(){
		if (State == EventState.Run) {
			_event.Update ();
			NotifySubscribers ();
		}
	}
	public void Step(){
		_event.Step();
		NotifySubscribers();
	}
	public void LaterStep() {
		_event.LaterStep();
		NotifySubscribers();
	}
	public bool IsEnded(){
		// Outside the Run state this answers false without asking the event and without notifying.
		if (State != EventState.Run)
			return false;
		
		
		NotifySubscribers();
		return _event.IsEnded();
	}
	
	public void End(){
		_event.DoEnd();
		Set("Duration", -1);
		NotifySubscribers();
		GameContext.Current.AddToWasEnded(_event.ID);
	}

	public void Set(string name, object val){
            _event.Set(name, val);
            NotifySubscribers();
	}

    public void SafeCall(string methodName)
    {
            _event.SafeCall(methodName);
            NotifySubscribers();
    }

	public IEnumerable<string> Next(){
		return _event.Next();
	}

	//id of subcontext model to which this context is sibscribed to
    public override System.Guid ModelID()
    {
       return _event.ModelID;
    }

    public bool CheckModelId(Guid modelId)
    {
        return _event.ModelID == modelId;
    }
	
	/// <summary>
	/// A finalizer runs only when the garbage collector reclaims the wrapper, so the reference
	/// count drops then, not when the context stops being used.
	/// </summary>
	~GameEventContext(){
		_event.RefsCount--;
		_event = null;
	}
}
