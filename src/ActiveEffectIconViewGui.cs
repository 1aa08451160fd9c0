/*
 * Drives an active-effect icon button in Unity UI with an optional text label and a tooltip.
 * Enter, exit and click are exposed as replaceable delegates. Clicks arrive through the Button's
 * onClick, which OnEnable rewires each time, while enter and exit come from the pointer handler
 * interfaces. On tablets the view and its icon get fixed sizes in Awake, and the anchored y is
 * pinned to -16 in both Awake and OnEnable. On enable the label is shown only when its text is
 * non-empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


[RequireComponent(typeof(Button))]
public class ActiveEffectIconViewGui : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Also read by AbilityIconView, which applies the same tablet sizes in its own Awake.
    /// </summary>
    public static readonly Vector2 TabletBackgroundSize = new Vector2(74, 74);
    public static readonly Vector2 TabletIconSize = new Vector2(68, 68);
    public System.Action OnPointerEnter = () => { };
    public System.Action OnPointerExit = () => { };
    public System.Action OnPointerClickAction = () => { };
    public Button EffectButton;
    public Image Icon;
    public Image Background;
    private string _backgroundId;
    public GameObject GameLabel;
    public Text GameLabelText;
    public EffectTooltipView iconTooltip;
    public FadeController Fader;
    private RectTransform _rectTransform;

    /// <summary>
    /// Fetches the RectTransform on the first call and reuses it after that.
    /// </summary>
    public RectTransform GetCachedRect()
    {
        if (_rectTransform == null)
            _rectTransform = GetComponent<RectTransform>();
        return _rectTransform;
    }

    private void Awake()
    {
        if (InfoWrapper.IsTablet)
        {
            GetCachedRect().sizeDelta = TabletBackgroundSize;
            (Icon.transform as RectTransform).sizeDelta = TabletIconSize;

            // Only y changes; x keeps its layout value.
            var position = GetCachedRect().anchoredPosition;
            position.y = -16;
            GetCachedRect().anchoredPosition = position;
        }
    }

    void OnEnable()
    {
        // Applies the same y pin as Awake, on every enable rather than once.
        if (InfoWrapper.IsTablet)
        {
            var position = GetCachedRect().anchoredPosition;
            position.y = -16;
            GetCachedRect().anchoredPosition = position;
        }
        
        var currentPosition = transform.localPosition;
        currentPosition.z = 0;
        transform.localPosition = currentPosition;
        transform.localScale = Vector3.one;

        // Clearing first keeps a single listener however often the object is enabled. Without it,
        // each enable would add another listener and one click would run the action several times.
        EffectButton.onClick.RemoveAllListeners();
        EffectButton.onClick.AddListener(() => OnButtonClick());
        // Label visibility follows the current text, so null or empty text hides it.
        ShowLabel = !string.IsNullOrEmpty(LabelText);
    }

    public string BackgroundId
    {
        get { return _backgroundId; }
        set
        {
            if (_backgroundId == value)
                return;

            _backgroundId = value;
            Background.sprite = BackgroundIconsProvider.GetRegular(value);
            // Here the disabled state reuses the regular background sprite.
            EffectButton.spriteState = new SpriteState()
            {
                highlightedSprite = BackgroundIconsProvider.GetMouseover(value),
                pressedSprite = BackgroundIconsProvider.GetMousedown(value),
                disabledSprite = BackgroundIconsProvider.GetRegular(value)
            };

        }
    }
    
    public string IconId
    {
        get { return Icon.sprite.name; }
        // There is no change check, so every assignment does a provider lookup.
        set { Icon.sprite = IconProvider.GetIcon(value); }
    }

    public bool ShowLabel
    {
        get { return GameLabel.activeSelf; }
        set { GameLabel.SetActive(value); }
    }

    public string LabelText
    {
        get { return GameLabelText.text; }
        set
        {
            // Null or empty text is stored as an empty string and hides the label. Non-empty text
            // does not show it, so ShowLabel must be set separately or wait for the next OnEnable.
            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
                ShowLabel = false;
            }

            GameLabelText.text = value;
        }
    }

    public void Hide()
    {
        Fader.Hide();
    }

    public void Show(Action callback = null)
    {
        if (callback == null)
            Fader.Show();
        else
            Fader.FadeIn(UIProxy.TASK_ICON_FADE_TIME, callback);
    }
    
    /// <summary>
    /// True calls the tooltip's Show; false hides it immediately instead of through Show's path.
    /// </summary>
    public void ShowIconTooltip(bool show)
    {
        if (show)
            iconTooltip.Show();
        else
            iconTooltip.HideImmediately();
    }

    private void OnButtonClick()
    {
        OnPointerClickAction();
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        OnPointerExit();
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnter();
    }
}
