/*
 * Keeps a scroll list of event icons in step with an IconsContext. Each state update first removes
 * the views whose context can be removed, then creates views for new icons, and scrolls to the
 * bottom when either happened. The same update shows the close-notifications button whenever a
 * notification tooltip exists. During the tutorial it also shows that button's hint tooltip a
 * single time.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class EventsScrollView : ContextView<IconsContext>
{
    public bool NotificationPanel;
    public bool TooltipRight;
    public bool DestroyWithEvent;
    public GameObject ContentObject;
    public Button CloseNotificationsBtn;
    private bool _showCloseNotifTooltip;

    public EventIconView EventIcon;
    Dictionary<EventIconContext, EventIconView> liveIcons = new Dictionary<EventIconContext, EventIconView>();
    private ScrollRect scrollRect;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Start()
    {
        // рантайме некоторые объекты вроде EventIcon добавляются, убираем все объекты, оставляем эталоны
        foreach (Transform child in ContentObject.transform)
        {
            // Clears whatever sits under ContentObject at start, so only icons created by AddIcon
            // remain; the EventIcon template therefore must not be placed there.
            Destroy(child.gameObject);
        }

        this._showCloseNotifTooltip = GameContext.Current.IsTutorialOn;
    }

    void AddIcon(EventIconContext eic)
    {
        EventIconView eventIconViewSource = Instantiate(EventIcon, ContentObject.transform);
        eventIconViewSource.BindWith(eic);
        eic.OnHideTooltip += eventIconViewSource.OnHideTooltip;
        eventIconViewSource.transform.localScale = Vector3.one;
        liveIcons.Add(eic, eventIconViewSource);
    }

    /// <summary>
    /// Kept as a field and cleared on each update. Keys are gathered here and removed after the
    /// loop, because changing a Dictionary while enumerating it throws.
    /// </summary>
    List<EventIconContext> to_remove = new List<EventIconContext>();
    protected override void UpdateState()
    {
        GetContext().Actualize();

        bool scrollToBottom = false;

        to_remove.Clear();
        foreach (var cv in liveIcons)
        {
            if (cv.Key.CanBeRemoved)
            {
                Destroy(cv.Value.gameObject);
                to_remove.Add(cv.Key);
                scrollToBottom = true;
            }
        }
        foreach (var c in to_remove)
        {
            liveIcons.Remove(c);
        }

        foreach (var eic in GetContext().Icons)
        {
            if (!liveIcons.ContainsKey(eic))
            {
                AddIcon(eic);
                scrollToBottom = true;
            }
        }

        if (scrollToBottom)
        {
            ScrollToBottom();
        }

        var upi = UserInterfaceProvider.Instance;
        var hasNotifTooltips = upi.HasNotificationsTooltip();
        this.CloseNotificationsBtn.gameObject.SetActive(hasNotifTooltips);
        if (hasNotifTooltips && this._showCloseNotifTooltip)
        {
            upi.CloseNotificationsTooltip.Show();
            this._showCloseNotifTooltip = false;
        }
        else
        {
            // This runs on every update that doesn't show the hint, so a hint shown once is hidden
            // again on the next update.
            upi.CloseNotificationsTooltip.HideImmediately();
        }
    }

    public void ScrollToBottom()
    {
        StartCoroutine(ScrollToBottomCoroutine());
    }

    IEnumerator ScrollToBottomCoroutine()
    {
        // Waits one frame so the layout can take in added or removed icons before jumping; a
        // normalized vertical position of 0 is the bottom.
        yield return null;
        scrollRect.verticalNormalizedPosition = 0;
    }

    public int GetActiveTooltipsCount()
    {
        int res = 0;
        foreach (var c in liveIcons.Values)
        {
            if (c.tooltip.gameObject.activeSelf)
                ++res;
        }

        return res;
    }

    public Dictionary<EventIconContext, EventIconView> GetLiveIcons()
    {
        return liveIcons;
    }
}
