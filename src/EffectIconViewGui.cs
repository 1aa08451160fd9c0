/*
 * Drives a clickable effect icon that carries a background, an icon image, an optional text label,
 * an icon tooltip, and ability icons with their own tooltip. Each click toggles between opening
 * the full tooltip (plus the ability icons, when clicking is allowed) and closing them again. The
 * static EffectIconAreaViewGui.ClickedEffectIcon records which icon is open, so clicking a
 * different icon first closes the previous one. When a locked text is given, the icon tooltip
 * stays on screen with that text and switches to the full text only while the icon is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


[RequireComponent (typeof (Button))]
public class EffectIconViewGui : MonoBehaviour
{
	public Button EffectButton;
	public Image Icon;
	public Image Background;


	private string _backgroundId;
	public GameObject GameLabel;

	public Text GameLabelText;

	public EffectTooltipView iconTooltip;
	public EffectTooltipView abilityTooltip;
	public Transform abilitiesRoot;
	private List<AbilityIconView> _abilitiesIcons = new List<AbilityIconView>();

	public FadeController Fader;

	public Transform TransformCache;

	/// <summary>
	/// When non-empty, the tooltip shows this text while the icon is closed instead of hiding;
	/// _tooltipText holds the text shown while it is open.
	/// </summary>
	private string _lockedTooltipText;
	private string _tooltipText;

	/// <summary>
	/// Records whether the last click opened the icon; it is flipped at the end of every click.
	/// </summary>
	private bool _abilitiesShown = false;
	/// <summary>
	/// Set through CanBeClicked; it only decides whether ability icons appear on click.
	/// </summary>
	private bool _interactable = false;

	private void Awake()
	{
		// On tablets the icon becomes 68 by 68, and the ability cells take the tablet background
		// size with 7-unit spacing.
		if(InfoWrapper.IsTablet)
		{
			var rt = TransformCache as RectTransform;
			rt.sizeDelta = new Vector2(68,68);

			var abilitiesGridLayout = abilitiesRoot.GetComponent<GridLayoutGroup>();

			abilitiesGridLayout.cellSize = ActiveEffectIconViewGui.TabletBackgroundSize;
			abilitiesGridLayout.spacing = new Vector2(7,7);
		}
	}

	public void InitializeTooltip(string text, string lockedText = null)
	{
		// Repeated calls with the same pair of texts return early and leave the tooltip untouched.
		if(_tooltipText == text && _lockedTooltipText == lockedText)
			return;

		iconTooltip.text = text;
		_tooltipText = text;
		_lockedTooltipText = lockedText;

		// With a locked text, that text replaces the full one at once and the tooltip fades in;
		// HideOnAwake is cleared in either case so the tooltip's Awake does not hide it again.
		if(!string.IsNullOrEmpty(_lockedTooltipText))
		{
			iconTooltip.text = _lockedTooltipText;
			iconTooltip.Show();
		}
		iconTooltip.HideOnAwake = false;
	}

	/// <summary>
	/// Editor-time wiring: each unset reference is filled from this object or from its children
	/// found by name.
	/// </summary>
	void OnValidate()
	{
		if (this.EffectButton == null)
		{
			this.EffectButton = GetComponent<Button>();
		}

		if (this.Icon == null)
		{
			this.Icon = transform.FindChild("Image_icon").GetComponent<Image>();
		}

		if (this.Background == null)
		{
			this.Background = this.GetComponent<Image>();
		}

		if (this.Fader == null)
		{
			this.Fader = GetComponent<FadeController>();
		}

		if (this.GameLabel == null)
		{
			this.GameLabel = this.transform.FindChild("Game label").gameObject;
		}

		if (this.GameLabelText == null)
		{
			// Relies on GameLabel having been resolved just above.
			this.GameLabelText = this.GameLabel.transform.GetChild(0).GetComponentInChildren<Text>();
		}

		if (iconTooltip == null)
		{
			iconTooltip = transform.FindChild("Icon tooltip").GetComponent<EffectTooltipView>();
		}

		if (abilityTooltip == null)
		{
			abilityTooltip = transform.FindChild("Ability tooltip").GetComponent<EffectTooltipView>();
		}

		if (abilitiesRoot == null)
		{
			abilitiesRoot = transform.FindChild("Abilities");
		}

		if ((TransformCache == null))
		{
			TransformCache = transform;
		}
	}

	/// <summary>
	/// On every enable this sets z to 0 and registers a single click listener after removing all
	/// others. It also hides an empty label, and hides the tooltip unless a locked text keeps it
	/// up. With at most one child under abilitiesRoot, it uses background sprites whose pressed
	/// state matches hover.
	/// </summary>
	void OnEnable()
	{
		var vec = TransformCache.localPosition;
		vec.z = 0;
		TransformCache.localPosition = vec;

		EffectButton.onClick.RemoveAllListeners();
		EffectButton.onClick.AddListener(() => OnButtonClick());

		if (string.IsNullOrEmpty(LabelText))
			ShowLabel = false;

		if (string.IsNullOrEmpty(_lockedTooltipText))
			iconTooltip.Hide();

		if(abilitiesRoot.childCount <= 1)
			SetBackgrounSprite(false);
	}

	public string BackgroundId
	{
		get
		{
			return this._backgroundId;
		}

		set
		{
			this._backgroundId = value;

			SetBackgrounSprite();
		}
	}

	private void SetBackgrounSprite(bool clickable = true)
	{
		// Does nothing until a background id is set; when clickable is false the pressed sprite
		// reuses the mouseover one, so pressing looks the same as hovering.
		if (string.IsNullOrEmpty(_backgroundId))
			return;
		Background.sprite = BackgroundIconsProvider.GetRegular(_backgroundId);
		EffectButton.spriteState = new SpriteState
		{
			highlightedSprite = BackgroundIconsProvider.GetMouseover(_backgroundId),
			pressedSprite = clickable ? BackgroundIconsProvider.GetMousedown(_backgroundId) : BackgroundIconsProvider.GetMouseover(_backgroundId),
			disabledSprite = BackgroundIconsProvider.GetRegular(_backgroundId)
		};
	}

	public string IconId
	{
		get
		{
			return this.Icon.sprite.name;
		}

		set
		{
			this.Icon.sprite = IconProvider.GetIcon(value);
		}
	}

	public bool ShowLabel
	{
		get
		{
			return this.GameLabel.activeSelf;
		}

		set
		{
			if (this.GameLabel.activeSelf == value)
				return;

			this.GameLabel.SetActive(value);
		}
	}

	public string LabelText
	{
		get
		{
			return this.GameLabelText.text;
		}

		set
		{
			// Empty or null text also hides the label, but setting a non-empty text does not show
			// it again.
			if (string.IsNullOrEmpty(value))
			{
				value = string.Empty;
				this.ShowLabel = false;
			}

			this.GameLabelText.text = value;
		}
	}

	public void SetAbilitiesIcons(List<AbilityIconView> newAbilitiesIcons)
	{
		// Keeps the caller's list object itself, so ClearAbilities empties that same list.
		this._abilitiesIcons = newAbilitiesIcons;
	}

	public void ClearAbilities()
	{
		this._abilitiesIcons.Clear();
	}

	public void CanBeClicked(bool clickable)
	{
		_interactable = clickable;
	}

	public void Hide()
	{
		Fader.Hide();
	}

	public void Show(System.Action callback = null)
	{
		if (callback == null)
		{
			Fader.Show();
		}
		else
		{
			Fader.FadeIn(UIProxy.TASK_ICON_FADE_TIME, callback);
		}
	}

	public void HideTooltipsAndAbilities()
	{
		// Returns at once while the icon tooltip is inactive, leaving _abilitiesShown unchanged;
		// otherwise it closes the icon, restoring the locked text or hiding the tooltip and hiding
		// every ability icon.
		if (!iconTooltip.Visible())
			return;

		_abilitiesShown = false;

		if (string.IsNullOrEmpty(_lockedTooltipText))
			iconTooltip.HideImmediately();
		else
		{
			iconTooltip.text = _lockedTooltipText;
			iconTooltip.ShowImmediately();
		}
		abilityTooltip.HideImmediately();

		_abilitiesIcons.ForEach(a => a.Hide());
	}

	public void ShowIconTooltip(bool show)
	{
		// Opening shows the full text; closing either hides the tooltip or, when a locked text
		// exists, only swaps that text back in and leaves the tooltip visible.
		if (show)
		{
			if (string.IsNullOrEmpty(_lockedTooltipText))
				iconTooltip.ShowImmediately();
			else
			{
				iconTooltip.text = _tooltipText;
				iconTooltip.ShowImmediately();
			}
		}
		else
		{
			if (string.IsNullOrEmpty(_lockedTooltipText))
				iconTooltip.Hide();
			else
				iconTooltip.text = _lockedTooltipText;

		}
	}

	private void OnButtonClick()
	{
		// A different open icon is closed first, so only one icon at a time shows its tooltip and
		// abilities.
		if (EffectIconAreaViewGui.ClickedEffectIcon != this && EffectIconAreaViewGui.ClickedEffectIcon != null)
		{
			EffectIconAreaViewGui.ClickedEffectIcon.HideTooltipsAndAbilities();
		}

		EffectIconAreaViewGui.HideActiveCellTaskTooltip();
		EffectIconAreaViewGui.HideCellResourceTooltip();

		// A second click on the same open icon hides everything and clears the shared record.
		if (_abilitiesShown)
		{

			abilityTooltip.HideImmediately();
			_abilitiesIcons.ForEach(a => a.Hide());
			ShowIconTooltip(false);

			EffectIconAreaViewGui.ClickedEffectIcon = null;
		}
		else
		{
			// Ability icons appear only after CanBeClicked(true); the tooltip opens either way.
			if (_interactable)
			{
				_abilitiesIcons.ForEach(a => a.Show());
			}
			ShowIconTooltip(true);

			EffectIconAreaViewGui.ClickedEffectIcon = this;
		}

		_abilitiesShown = !_abilitiesShown;

		SoundController.Instance.ButtonClick();
	}
}
