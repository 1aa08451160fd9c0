/*
 * Shows a sprite-based effect icon made of a background, an icon and an optional label. It fades
 * in and out through a FadeController and forwards Unity mouse events on its collider to
 * replaceable callbacks.
 */
using System;
using UnityEngine;

public class EffectIconView : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer background;
    [SerializeField]
    private SpriteRenderer icon;
    [SerializeField]
    private GameLabelView label;

    [HideInInspector]
    public int CooldownTime;
    [HideInInspector]
    public int CooldownProgress;

    private FadeController _fader;
    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    private FadeController Fader
    {
        get
        {
            return _fader ?? (_fader = GetComponent<FadeController>());
        }
    }

    /// <summary>
    /// Width of the background sprite's bounds, in sprite units before any scaling.
    /// </summary>
    public float Width
    {
        get
        {
            return background.sprite.bounds.size.x;
        }
    }

    /// <summary>
    /// Setting looks the sprite up by id through IconProvider, and reading returns the current
    /// sprite's name.
    /// </summary>
    public string BackgroundId
    {
        get
        {
            return background.sprite.name;
        }
        set
        {
            background.sprite = IconProvider.GetIcon(value);
        }
    }

    public string IconId
    {
        get
        {
            return icon.sprite.name;
        }
        set
        {
            icon.sprite = IconProvider.GetIcon(value);
        }
    }

    public bool ShowLabel
    {
        get
        {
            return label.gameObject.activeSelf;
        }
        set
        {
            label.gameObject.SetActive(value);
        }
    }

    public string LabelText
    {
        get
        {
            return label.Text;
        }
        set
        {
            label.Text = value;
        }
    }

    /// <summary>
    /// These default to empty actions, so the mouse handlers can call them without null checks.
    /// </summary>
    public System.Action OnPointerEnter = new System.Action(() => { });
    public System.Action OnPointerExit = new System.Action(() => { });
    public System.Action OnPointerClickAction = new System.Action(() => { });

    public void Hide()
    {
        Fader.Hide();
    }

    /// <summary>
    /// Without a callback the icon appears at once. With one, it fades in over TASK_ICON_FADE_TIME
    /// and then calls the callback.
    /// </summary>
    public void Show(System.Action callback = null)
    {
        if (null == callback)
            Fader.Show();
        else
            Fader.FadeIn(UIProxy.TASK_ICON_FADE_TIME, callback);
    }

    private void OnMouseEnter()
    {
        OnPointerEnter();
    }

    private void OnMouseExit()
    {
        OnPointerExit();
    }

    private void OnMouseUp()
    {
        OnPointerClickAction();
    }
}
