/*
 * Shows one event icon bound to an EventIconContext. InitState takes the button sprites, icon,
 * tooltip text and tooltip placement from the context. A click runs the context's callback and
 * marks the parent EventsScrollView dirty. A right click on a notification marks it as removable.
 * UpdateState marks the parent dirty, updates the context and refreshes the duration badge, which
 * notifications never show.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventIconView : ContextView<EventIconContext>, IPointerClickHandler {
    public EventIcon EventIcon;

    public TooltipView tooltip;
    public RectTransform TooltipRect;
    public Button button;
    public Image image;
    public Image buttonImage;
    public TextWithBg DurationText;

    private EventsScrollView parentView;

    /// <summary>
    /// The notification layout puts the tooltip's top-right corner at the icon's origin, so the
    /// tooltip extends leftward. The other layout puts its top-left corner 100 units to the right,
    /// so it extends rightward.
    /// </summary>
    private readonly Vector3 RIGTH_TOOLTIP_POS = new Vector3(0, 0, 0);
    private readonly Vector2 RIGTH_TOOLTIP_PIVOT = new Vector2(1, 1);

    private readonly Vector3 LEFT_TOOLTIP_POS = new Vector3(100, 0, 0);
    private readonly Vector2 LEFT_TOOLTIP_PIVOT = new Vector2(0, 1);


    private void Start() {
        // ShowDialog and UpdateState both use parentView, so they rely on Start having run first.
        parentView = GetComponentInParent<EventsScrollView>();
    }

    private void ShowDialog() {
        GetContext().Callback();
        parentView.MarkDirty();
    }

    void MoveTooltipRight() {
        TooltipRect.localPosition = RIGTH_TOOLTIP_POS;
        TooltipRect.pivot = RIGTH_TOOLTIP_PIVOT;
        tooltip.ChangeChildAligmen(TextAnchor.UpperRight);
    }

    void MoveTooltipLeft() {
        TooltipRect.localPosition = LEFT_TOOLTIP_POS;
        TooltipRect.pivot = LEFT_TOOLTIP_PIVOT;
        tooltip.ChangeChildAligmen(TextAnchor.UpperLeft);
    }


    protected override void InitState() {
        button.onClick.AddListener(ShowDialog);
        buttonImage.sprite = ButtonProvider.GetRegular(GetContext().BackgroundId);
        button.spriteState = new SpriteState {
            highlightedSprite = ButtonProvider.GetMouseover(GetContext().BackgroundId),
            pressedSprite = ButtonProvider.GetMousedown(GetContext().BackgroundId)
        };
        image.sprite = IconProvider.GetIcon(GetContext().IconId);
        tooltip.text = GetContext().Tooltip;
        tooltip.ShowOnLoad = GetContext().ShowOnLoad;
        if (GetContext().IsNotification) {
            MoveTooltipRight();
            DurationText.gameObject.SetActive(false);
        } else {
            MoveTooltipLeft();
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (!GetContext().IsNotification) {
            return;
        }

        if (eventData.button == PointerEventData.InputButton.Right) {
            // This only sets a flag on the context and does not remove anything here.
            GetContext().CanBeRemoved = true;
        }
    }

    protected override void UpdateState() {
        // for duration update
        parentView.MarkDirty();
        // context update
        GetContext().Update();
        // duration 
        if (GetContext().IsNotification) {
            DurationText.gameObject.SetActive(false);
        } else {
            // When FromTurns is true, neither the badge's visibility nor its text is touched. For
            // example, a Duration of 3 shows "3", while a Duration of 0 hides the badge.
            if (!GetContext().FromTurns) {
                DurationText.gameObject.SetActive(GetContext().Event.Duration > 0 && !GetContext().IsNotification);
                DurationText.text = GetContext().Event.Duration.ToString();
            }
        }
    }

    public void OnHideTooltip() {
        tooltip.HideImmediately();
    }
}
