/*
 * Static entry points that queue icon changes for game events and map cells on EffectQueue. Each
 * queued action builds or looks up an icon in the current GameContext. Effects and notifications
 * differ in which GameContext method receives the EventIcon and in the flags passed to its
 * constructor. The component keeps the first instance in a static field and binds two scroll views
 * to the context's icon collections at Start. It also wires a close button: the first press shows
 * a tooltip, and a later press hides every live icon tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserInterfaceProvider : MonoBehaviour
{
    public EventsScrollView EffectsView;

    public EventsScrollView NotificationsView;

    public Button CloseNotificationsBtn;

    public TooltipView CloseNotificationsTooltip;

    /// <summary>
    /// Holds the first instance to run Awake; later instances do not replace it, and nothing here
    /// clears it.
    /// </summary>
    private static UserInterfaceProvider _instance = null;

    public static UserInterfaceProvider Instance { get { return _instance; } }

    /// <summary>
    /// Read through a property, so queued actions use whichever GameContext is current when they
    /// run, not when they were queued.
    /// </summary>
    private static GameContext gc
    {
        get
        {
            return GameContext.Current;
        }
    }

    public static void AddEffect(GameEvent e, string icon, string background, string callback, string tooltip = "", string cellId = null)
    {
        // Nothing happens until EffectQueue runs this action.
        EffectQueue.Add(() =>
        {
            // The first of the two flags is false here, while all three notification overloads
            // pass true. The second flag is true only in the cell-only notification.
            EventIcon icn = new EventIcon(background, icon, tooltip, e.ID, callback, cellId, false, false, 1, true);
            gc.AddEventIcon(icn);
            return null;
        });
    }

    public static void HideTooltipForEffect(GameEvent e)
    {
        EffectQueue.Add(() =>
        {
            // Finds the first icon whose event matches e; when none matches, the action does
            // nothing.
            EventIconContext icon = gc.EventIcons.Icons.Find(i => i.Event.Event == e);
            if (icon != null)
            {
                icon.HideTooltip();
            }
            return null;
        });
    }

    public static void UpdateTooltipForEffect(GameEvent e)
    {
        EffectQueue.Add(() =>
        {
            EventIconContext icon = gc.EventIcons.Icons.Find(i => i.Event.Event == e);
            if (icon != null)
            {
                icon.NotifySubscribers();
            }
            return null;
        });
    }

    public static void DeleteEffect(GameEvent e)
    {
        EffectQueue.Add(() =>
        {
            EventIconContext icon = gc.EventIcons.Icons.Find(i => i.Event.Event == e);
            if (icon != null)
            {
                gc.DeleteEventIcon(icon);
            }
            return null;
        });
    }

    public static void AddNotification(GameEvent e, string icon, string background, string callback, string tooltip = "", bool showOnLoad = true)
    {
        EffectQueue.Add(() =>
        {
            EventIcon icn = new EventIcon(background, icon, tooltip, e.ID, callback, null, true, false, 1, showOnLoad);
            gc.AddNotificationIcon(icn);
            return null;
        });
    }

    /// <summary>
    /// Without an event, the icon gets a null ID and a null callback and is tied only to the cell.
    /// </summary>
    public static void AddNotification(CellContext cell, string icon, string background, string callback, string tooltip = "", int turns = 1, bool showOnLoad = true)
    {
        EffectQueue.Add(() =>
        {
            // The turns argument sets how long the notification lasts.
            EventIcon icn = new EventIcon(background, icon, tooltip, null, null, cell.ID, true, true, turns, showOnLoad);
            gc.AddNotificationIcon(icn);
            return null;
        });
    }

    /// <summary>
    /// In this overload the callback comes before icon and background, unlike in the other two.
    /// </summary>
    public static void AddNotification(CellContext cell, GameEvent e, string callback, string icon, string background, string tooltip = "", int turns = 1, bool showOnLoad = true)
    {
        EffectQueue.Add(() =>
        {
            // The cell ID fills the same position as in the cell-ID overload.
            EventIcon icn = new EventIcon(background, icon, tooltip, e.ID, callback, cell.ID, true, false, turns, showOnLoad);
            gc.AddNotificationIcon(icn);
            return null;
        });
    }

    public static void DeleteNotification(GameEvent e)
    {
        EffectQueue.Add(() =>
        {
            EventIconContext icon = gc.EventIcons.Icons.Find(i => i.Event.Event == e);
            if (icon != null)
            {
                gc.DeleteNotificationIcon(icon);
            }
            return null;
        });
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        // Both views bind once to GameContext.Current's collections; a context set later is not
        // rebound here.
        EffectsView.BindWith(GameContext.Current.EventIcons);
        NotificationsView.BindWith(GameContext.Current.NotificationIcons);
        CloseNotificationsBtn.onClick.AddListener(HideAllNotifications);
        CloseNotificationsTooltip.text = LocalizationManager.Get("ui_tooltip_close_all_notifications_text");

    }

    public bool HasNotificationsTooltip()
    {
        // True only when two or more tooltips are active across both views combined, for example
        // one in each.
        return EffectsView.GetActiveTooltipsCount() + NotificationsView.GetActiveTooltipsCount() > 1;
    }

    private void HideAllNotifications()
    {
        // A press while the close tooltip is inactive only reveals it; the icons are cleared on a
        // press while it is already active.
        if (!CloseNotificationsTooltip.gameObject.activeSelf)
        {
            CloseNotificationsTooltip.Show();
            return;
        }
        // Each live icon's tooltip is hidden with HideImmediately, so locked tooltips stay
        // visible.
        foreach (var liveIcon in EffectsView.GetLiveIcons())
        {
            liveIcon.Value.tooltip.HideImmediately();
        }

        foreach (var liveIcon in NotificationsView.GetLiveIcons())
        {
            liveIcon.Value.tooltip.HideImmediately();
        }

        // After clearing, the button hides itself and its tooltip fades out.
        CloseNotificationsBtn.gameObject.SetActive(false);
        CloseNotificationsTooltip.Hide();
    }
}
