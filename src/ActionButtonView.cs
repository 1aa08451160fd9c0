/*
 * Sets up a reusable action button: a background and its hover and pressed variants come from
 * `ButtonProvider` by one key, plus an icon, tooltip text and a click handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionButtonView : MonoBehaviour {
	public Image Icon;
	public Image Background;
	public Button Button;
	public TooltipView Tooltip;

	public void Initialize(Sprite sprite, string back, string tooltipText, System.Action onClick) {
		Background.sprite = ButtonProvider.GetRegular(back);
		Icon.sprite = sprite;
		Tooltip.text = tooltipText;

		Tooltip.HideImmediately();
        Button.spriteState = new SpriteState {
            highlightedSprite = ButtonProvider.GetMouseover(back),
            pressedSprite = ButtonProvider.GetMousedown(back)
        };

        // Clearing old listeners first means re-initializing a pooled button replaces its action
        // instead of stacking handlers. A null action becomes a no-op.
        Button.onClick.RemoveAllListeners();
		Button.onClick.AddListener(() => (onClick ?? (() => {}))());
	}
}
