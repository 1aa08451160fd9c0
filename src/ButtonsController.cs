/*
 * Reflects the UIContext flags onto the bottom bar buttons. Awake caches child components; Start
 * publishes the instance and binds to GameContext.Current.UIState, and each notification from it
 * reruns UpdateState. That method sets each button's interactivity, tooltip text, tooltip lock,
 * tooltip sort order and map icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonsController : ContextView<UIContext>
{
	public Button Turn;
	public Button Map;
	public Button Cults;
	public Button Techs;
	public Button Buildings;
	public Button Menu;
	public GameObject[] CheatPanels = new GameObject[0];
	
	/// <summary>
	/// Set in Start, so it is null during other objects' Awake.
	/// </summary>
	public static ButtonsController Instance;

	/// <summary>
	/// Shows the cheat panel of this number, counted from 1; 0 hides them all.
	/// </summary>
	public int CheatPanelIndex
	{
		set
		{
			// For example a value of 2 activates only CheatPanels[1]; a value larger than the
			// array hides every panel.
			for (int i = 0; i < CheatPanels.Length; i++)
				CheatPanels[i].SetActive(i == value - 1);
		}
	}
	
	private LocalizeText _turnText;
	private Image _mapButtonImage;
	
	private Canvas _mapTooltipCanvas;
	private Canvas _cultsTooltipCanvas;
	private Canvas _techsTooltipCanvas;
	private Canvas _menuTooltipCanvas;
	
	void Awake()
	{
		_turnText = Turn.GetComponentInChildren<LocalizeText>();
		_mapButtonImage = Map.transform.FindChild("Image").GetComponent<Image>();

		_mapTooltipCanvas = Map.GetComponent<ButtonWithTooltip>().tooltip.GetComponent<Canvas>();
		_cultsTooltipCanvas = Cults.GetComponent<ButtonWithTooltip>().tooltip.GetComponent<Canvas>();
		_techsTooltipCanvas = Techs.GetComponent<ButtonWithTooltip>().tooltip.GetComponent<Canvas>();
		_menuTooltipCanvas = Menu.GetComponent<ButtonWithTooltip>().tooltip.GetComponent<Canvas>();
	}
	
	void Start()
	{
		Instance = this;
		BindWith(GameContext.Current.UIState);
	}
	
	public void SetTooltipLocked(Button button, bool locked)
	{
		if(button != null)
		{
			var btt = button.GetComponent<ButtonWithTooltip>();
			if(locked)
				btt.LockTooltip();				
			else
				btt.UnlockTooltip();
		}
	}
	
	public void SetTooltip(Button button, string tooltip)
	{
		if(button != null)
		{
			var btt = button.GetComponent<ButtonWithTooltip>();
			btt.TooltipText = tooltip;
		}
	}
	
	/// <summary>
	/// The flag means locked, so it is inverted into the switcher's Interactable.
	/// </summary>
	public void SetInteractable (Button button, bool locked)
	{
		if(button != null)
		{
			button.GetComponent<InteractableSwitcher>().Interactable = !locked;
		}
	}
	
	protected override void UpdateState ()
	{		
		// While effects are playing, the turn button is disabled and shows a waiting key, or an
		// "unavailable" key if a dialog is open.
		if(!EffectQueue.IsRunning)
		{
			Turn.interactable = !GetContext().TurnButtonLocked;
			
			_turnText.Key = GetContext().TurnButtonKey;
		}
		else
		{
			Turn.interactable = false;
			
			var text = "ui_bottom_end_turn_wait";
			if(DialogCoroutine.isDialogShown || EventDialogController.isDialogShown)
				text = "ui_button_end_unavailable";
			
			_turnText.Key = text;
		}
		SetTooltip(Turn, GetContext().TurnButtonTooltip);
		SetTooltipLocked(Turn, GetContext().TurnButtonTooltipLocked);
		
		SetInteractable(Map, GetContext().MapButtonLocked);
		SetInteractable(Cults, GetContext().CultsButtonLoked);
		SetInteractable(Techs, GetContext().TechsButtonLocked);
		SetInteractable(Buildings, GetContext().BuildingsButtonLocked);
		SetInteractable(Menu, GetContext().MenuButtonLocked);
		
		SetTooltip(Map, GetContext().MapButtonTooltip);
		SetTooltip(Cults, GetContext().CultsButtonTooltip);
		SetTooltip(Techs, GetContext().TechsButtonTooltip);
		SetTooltip(Buildings, GetContext().BuildingsButtonTooltip);
		SetTooltip(Menu, GetContext().MenuButtonTooltip);
		
		SetTooltipLocked(Map, GetContext().MapButtonTooltipLocked);
		SetTooltipLocked(Cults, GetContext().CultsButtonTooltipLocked);
		SetTooltipLocked(Techs, GetContext().TechsButtonTooltipLocked);
		SetTooltipLocked(Buildings, GetContext().BuildingsButtonTooltipLocked);
		SetTooltipLocked(Menu, GetContext().MenuButtonTooltipLocked);

		// Locked tooltips get sort order 10 and the rest 100, so a locked tooltip draws under the
		// others.
		_mapTooltipCanvas.sortingOrder = GetContext().MapButtonTooltipLocked ? 10 : 100;
		_cultsTooltipCanvas.sortingOrder = GetContext().CultsButtonTooltipLocked ? 10 : 100;
		_techsTooltipCanvas.sortingOrder = GetContext().TechsButtonTooltipLocked ? 10 : 100;
		_menuTooltipCanvas.sortingOrder = GetContext().MenuButtonTooltipLocked ? 10 : 100;

		// The icon is reloaded only when the sprite's name differs from the id, ignoring case.
		if(!_mapButtonImage.sprite.name.Equals(GetContext().MapButtonIconId, StringComparison.OrdinalIgnoreCase))
			_mapButtonImage.sprite = IconProvider.GetIcon(GetContext().MapButtonIconId);
	}
}
