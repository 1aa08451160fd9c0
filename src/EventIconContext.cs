/*
 * Tracks an event icon until it can be removed. Step counts down turn-based icons by Complexity
 * and marks them removable at zero. Notifications become removable on a step or a click. Update
 * marks other icons removable once their event finishes. The Event property resolves the icon's
 * event context lazily and caches it.
 */
using System;

public class EventIconContext : Context
{
    public event Action OnHideTooltip = null;

    private EventIcon eventIcon;
	private GameEventContext _event = null;
	private bool canBeRemoved = false;

    public EventIcon EventIcon
    {
        get
        {
            return eventIcon;
        }
    }

    public EventIconContext(EventIcon icon)
	{
		eventIcon = icon;
	}

	public override Guid ModelID()
	{
		return eventIcon.ModelID;
	}

	public GameEventContext Event
	{
		get
		{
			// Resolution runs once: first the cell-specific context, then the general one, then a
			// new wrapper. The result is registered as a dependency.
			if (_event == null)
			{
				if (!string.IsNullOrEmpty(eventIcon.CellId))
				{
					_event = GameContext.Current.GetContextFor(eventIcon.Event, eventIcon.CellId);
				}
				if (_event == null)
				{
					_event = GameContext.Current.GetContextFor(eventIcon.Event);
				}
				if (_event == null && eventIcon.Event != null)
				{
					_event = new GameEventContext(eventIcon.Event);
				}
				AddDependecy(_event);
			}
			return _event;
		}
	}

	public string BackgroundId
	{
		get { return eventIcon.BackgroundId; }
	}

    public bool ShowOnLoad
    {
        get { return eventIcon.ShowOnLoad; }
    }

    public string IconId
	{
		get { return eventIcon.IconId; }
	}

	internal void Step()
	{
		if (FromTurns)
		{
			// Complexity serves as the turns left, so a value of 1 reaches 0 here and marks the
			// icon removable. The field is set directly, and the NotifySubscribers at the end
			// covers the change.
			eventIcon.Complexity--;
			if (eventIcon.Complexity <= 0)
			{
				canBeRemoved = true;
			}
		}
		else if (IsNotification)
		{
			CanBeRemoved = true;
		}

		// The tooltip is hidden only for icons that stay after this step.
		if (!IsNotification && !canBeRemoved)
		{
			HideTooltip();
		}

		Update();
		NotifySubscribers();
	}

	public string Tooltip
	{
		get { return eventIcon.Tooltip; }
	}

	public void Callback()
	{
		if (eventIcon.Event != null)
		{
			// An attached event's callback takes priority over moving the map to the icon's cell.
			Event.SafeCall(eventIcon.Callback);
		} else
		if (eventIcon.Cell != null)
		{
			MapDragController.Instance.LookToAsync(eventIcon.Cell, 1);
		}

		if (IsNotification)
		{
			CanBeRemoved = true;
		}
	}

	public bool IsNotification
	{
		get { return eventIcon.IsNotification; }
	}

	public bool CanBeRemoved
	{
		get
		{
			return canBeRemoved;
		}
		set
		{
			canBeRemoved = value;
			NotifySubscribers();
		}
	}

	public bool FromTurns
	{
		get { return eventIcon.FromTurns; }
	}

    public void HideTooltip()
    {
        if (this.OnHideTooltip != null)
        {
            this.OnHideTooltip();
        }
    }

    internal void Update()
	{
		// Turn-based icons ignore whether their event has finished.
		if (eventIcon.FromTurns) return;

		if (!IsNotification && Event.Finished)
		{
			CanBeRemoved = true;
		}
	}
}
