/*
 * Shows one clickable ability icon in Unity UI. It has a background image, a button whose hover,
 * pressed and disabled sprites follow the background id, and an inner icon image. Setting
 * BackgroundId or IconId looks sprites up from the providers only when the id changes.
 * CanBeClicked toggles the button's interactable state, and Show and Hide go through the fade
 * controller. Pointer clicks on the object are passed on to the OnPointerClickAction delegate,
 * which callers replace.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class AbilityIconView : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Starts as an empty lambda so OnPointerClick can invoke it without a null check.
    /// </summary>
    public System.Action OnPointerClickAction = () => { };
    public Button EffectButton;
    public Image Icon;
    public Image Background;
    private string _backgroundId;
    public FadeController Fader;
    private string _iconId;
    /// <summary>
    /// Fills unassigned references in the editor: the button, background and fader come from this
    /// GameObject, and the icon comes from a child named Image_icon.
    /// </summary>
    private void OnValidate()
    {
        if (EffectButton == null)
            EffectButton = GetComponent<Button>();


        if (Icon == null)
            Icon = transform.FindChild("Image_icon").GetComponent<Image>();


        if (Background == null)
            Background = GetComponent<Image>();

        if (Fader == null)
            Fader = GetComponent<FadeController>();
    }
    
    /// <summary>
    /// On tablets this view and its icon get the fixed sizes declared on ActiveEffectIconViewGui,
    /// so both icon kinds match in size.
    /// </summary>
    private void Awake()
    {
        if (InfoWrapper.IsTablet)
        {
            (transform as RectTransform).sizeDelta = ActiveEffectIconViewGui.TabletBackgroundSize;
            (Icon.transform as RectTransform).sizeDelta = ActiveEffectIconViewGui.TabletIconSize;
        }
    }

    /// <summary>
    /// Resets local z to 0 on every enable and keeps x and y as they are.
    /// </summary>
    void OnEnable()
    {
        var currentPosition = transform.localPosition;
        currentPosition.z = 0;
        transform.localPosition = currentPosition;
    }

    public string BackgroundId
    {
        get { return _backgroundId; }
        set
        {
            // Equal ids skip four provider lookups; because the field starts null, a first
            // assignment of null is skipped too.
            if (_backgroundId == value)
                return;

            _backgroundId = value;
            Background.sprite = BackgroundIconsProvider.GetRegular(value);
            EffectButton.spriteState = new SpriteState()
            {
                highlightedSprite = BackgroundIconsProvider.GetMouseover(value),
                pressedSprite = BackgroundIconsProvider.GetMousedown(value),
                disabledSprite = BackgroundIconsProvider.GetDisabled(value)
            };

        }
    }

    public string IconId
    {
        // Returns the sprite's name rather than the cached id.
        get { return Icon.sprite.name; }
        set
        {
            if (_iconId == value)
                return;

            _iconId = value;
            Icon.sprite = IconProvider.GetIcon(value);
        }
    }

    public void CanBeClicked(bool clickable)
    {
        EffectButton.interactable = clickable;
    }

    public void Hide()
    {
        Fader.Hide();
    }

    /// <summary>
    /// With no callback the fader shows at once; with one it fades in over
    /// UIProxy.TASK_ICON_FADE_TIME and then runs the callback.
    /// </summary>
    public void Show(Action callback = null)
    {
        if (callback == null)
            Fader.Show();
        else
            Fader.FadeIn(UIProxy.TASK_ICON_FADE_TIME, callback);
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        OnPointerClickAction();
    }
}
