/*
 * An icon that links a UI entry to a game event and, optionally, a cell. It stores only their ids,
 * so it can be written to JSON. The Event and Cell properties look up the live objects through
 * GameContext.Current on first use and keep them in fields that are not saved.
 */
using Newtonsoft.Json;

public class EventIcon : Model
{
    [JsonIgnore]
    private GameEvent _event;
    [JsonIgnore]
    private CellContext _cell;

    public string BackgroundId;
    public string IconId;
    public string Tooltip;
    public string EventId;

    public string Callback;

    public string CellId;

    public bool IsNotification;

    public bool FromTurns;

    public int Complexity;

    public bool ShowOnLoad;

    public EventIcon(string backgroundId, string iconId, string tooltip, string eventId, string callback, string cellId, bool isNotification = false, bool fromTurns = false, int complexity = 1, bool showOnLoad = true)
    {
        BackgroundId = backgroundId;
        IconId = iconId;
        Tooltip = tooltip;
        EventId = eventId;
        Callback = callback;
        CellId = cellId;
        IsNotification = isNotification;
        FromTurns = fromTurns;
        Complexity = complexity;
        ShowOnLoad = showOnLoad;
    }

    [JsonIgnore]
    public GameEvent Event
    {
        get
        {
            // Once an event is cached, it is returned even if EventId changes later. An empty
            // EventId returns null and caches nothing.
            if (_event == null)
            {
                if (string.IsNullOrEmpty(EventId)) return null;
                _event = GameContext.Current.Events[EventId];
            }
            return _event;
        }
    }

    [JsonIgnore]
    public CellContext Cell
    {
        get
        {
            // The CellId check runs before the cache, so clearing CellId returns null even after a
            // cell was cached.
            if (string.IsNullOrEmpty(CellId)) return null;
            if (_cell == null)
            {
                // A null result from FindCell is not kept, so the lookup runs again on each read
                // until a cell is found.
                _cell = GameContext.Current.FindCell(CellId);
            }
            return _cell;
        }
    }
}
