/*
 * Draws a world-space build icon with SpriteRenderers and handles mouse input through Unity's
 * OnMouse callbacks, which need a collider on the object. The background switches between the
 * normal, hovered and pressed sprites set in the inspector. A press turns off map dragging until
 * release, when OnClick runs. The enter and exit delegates fire every time, but the hover sprite
 * change is skipped while the disabled sprite is shown.
 */
using UnityEngine;
using System;

public class BuildIconView : MonoBehaviour
{
    [SerializeField] private SpriteRenderer background;
    [SerializeField] private SpriteRenderer icon;
    public Action OnClick = () => { };
    public Action OnPointerEnter = () => { };
    public Action OnPointerExit = () => { };

    //------------------------------------------------
    public float Width { get { return background.sprite.bounds.size.x; } }
    /// <summary>
    /// Both ids resolve through IconProvider.GetIcon, and the getters return sprite names.
    /// </summary>
    public string BackgroundId { set { background.sprite = IconProvider.GetIcon( value ); } get { return background.sprite.name; } }
    public string IconId { set { icon.sprite = IconProvider.GetIcon( value ); } get { return icon.sprite.name; } }
    //------------------------------------------------
    public Sprite SpriteNormal;
    public Sprite SpriteHovered;
    public Sprite SpriteDown;
    public Sprite SpriteDisabled;
    //------------------------------------------------
    private void OnMouseDown()
    {
        background.sprite = SpriteDown;
        // Turning off drag on press keeps a click on the icon from panning the map.
        MapViewController.GetCurrent().mapDragController.disableDrag = true;
    }
    //------------------------------------------------
    private void OnMouseUp()
    {
        // Release always restores the normal sprite, even if the disabled sprite was showing.
        background.sprite = SpriteNormal;
        OnClick();
        MapViewController.GetCurrent().mapDragController.disableDrag = false;
    }
    //------------------------------------------------
    private void OnMouseEnter()
    {
        OnPointerEnter();
        if( background.sprite == SpriteDisabled )
            return;
        background.sprite = SpriteHovered;
    }
    //------------------------------------------------
    private void OnMouseExit()
    {
        OnPointerExit();
        if( background.sprite == SpriteDisabled )
            return;
        background.sprite = SpriteNormal;
    }
    //------------------------------------------------
}
