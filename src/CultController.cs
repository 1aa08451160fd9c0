/*
 * Builds and drives the cult selection dialog: on start it creates one view per cult in position
 * order. It then tracks a single selected cult and view, and enables the honor button only for a
 * cult that can be honored. Selecting and honoring notify the cult context so its subscribed views
 * refresh. Honoring runs as a coroutine that checks the conditions again before paying.
 * UpdateState counts the cults that pass the same test as the honor button and shows that count on
 * a badge, while Show and Hide toggle the canvas together with the shared
 * EventDialogController.isDialogShown flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using AnalyticsEvent = UnityEngine.Analytics.Experimental.AnalyticsEvent;

public class CultController : ContextView, IDialog
{
	[SerializeField]
	private Canvas cultCanvas;
	[SerializeField]
	private Button honorButton;
	[SerializeField]
	private TooltipView Tooltip;
	[SerializeField]
	private CanvasScaler RootCanvasScaler;
	public Transform GodLayout;
	public CultContext SelectedCult;
	public CultView SelectedCultView;
	public CultView cultPrefab;
	public TextWithBg AvailableCultLabel;
	public ButtonWithTooltip CloseButton;
	private TooltipView _honorButtonTooltip;
	private ButtonWithTooltip _honorButtonWithTooltip;
	/// <summary>
	/// Set in Awake, so static callers reach the controller that woke most recently.
	/// </summary>
	public static CultController Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		GodLayout.gameObject.DeleteAllChildren();

		RectTransform tooltipTransform = Tooltip.GetComponent<RectTransform>();
		GameContext game = GameContext.Current;
		// Sorting by Position fixes both the child order in GodLayout and the sorting orders
		// assigned in the loop below.
		CultContext[] cults = game.Cults.Values.OrderBy(x => x.Position).ToArray();
		for (int i = 0; i < cults.Length; i++)
		{
			CultContext cultContext = cults[i];
			cultContext.SubscribeView(this);
			CultView cultView = Instantiate(cultPrefab);
			cultView.CultController = this;
			cultView.BindWith(cultContext);
			cultView.transform.SetParent(GodLayout);
			cultView.transform.localScale = Vector3.one;
			// Earlier cults get higher sorting orders, so overlapping views draw with the first
			// cult on top; for example, the first view gets 200 and the third gets 198.
			cultView.Canvas.sortingOrder = 200 - i;
			
			cultView.Tooltip = Tooltip;
			cultView.TooltipRectTransform = tooltipTransform;
			cultView.RootCanvasScaler = RootCanvasScaler;
			// Every cult view subscribes to every resource, so its affordability display can
			// refresh when any resource changes.
			foreach (var resource in game.ResourcesContext.Resources)
				resource.SubscribeView(cultView);
		}

		foreach (var resource in game.ResourcesContext.Resources)
			resource.SubscribeView(this);

		_honorButtonWithTooltip = honorButton.GetComponent<ButtonWithTooltip>();
		_honorButtonTooltip = _honorButtonWithTooltip.tooltip;
		_honorButtonTooltip.text = LocalizationManager.Get("ui_cult_honor_button_tooltip");

		CloseButton.TooltipText = LocalizationManager.Get("ui_close_button_tooltip");
	}

	public void Hide()
	{
		cultCanvas.gameObject.SetActive(false);
		_honorButtonTooltip.HideImmediately();
		CloseButton.tooltip.HideImmediately();
		EventDialogController.isDialogShown = false;
	}

	public void Show()
	{
		EventDialogController.isDialogShown = true;
		MarkDirty();
		
		// The selected cult is kept across Show calls and only its view is deselected, so the
		// honor button is still evaluated for that cult.
		if (SelectedCult != null) SelectedCult.NotifySubscribers();
		if (SelectedCultView != null) SelectedCultView.Deselect();
		UpdateHonorButton();
		
		cultCanvas.gameObject.SetActive(true);
	}

	private void UpdateHonorButton()
	{
		if (SelectedCult == null)
		{
			_honorButtonWithTooltip.Interactable = false;
			return;
		}
		
		// Сет-блокер
		if (SelectedCult.IsBlessingActive && SelectedCult.ID != "seth")
		{
			_honorButtonWithTooltip.Interactable = false;
			return;
		}
		
		// This line is reached only when no blessing is active or the cult is "seth". A zero-price
		// option enables the button even when resources fall short.
		_honorButtonWithTooltip.Interactable = SelectedCult.Available && 
			(SelectedCult.IsEnoughResources || SelectedCult.IsZeroPriceEnabled);
	}

	public void Honor()
	{
		if (SelectedCult == null) return;

		if (SelectedCultView != null) SelectedCultView.Deselect();

		StartCoroutine(HonorCult());
	}

	private IEnumerator HonorCult()
	{
		// The conditions are checked again because resources can change between the button update
		// and this call. When they fail, nothing is paid, but the refresh after the wait still
		// runs.
		if (SelectedCult.Available)
		{
			if (SelectedCult.IsEnoughResources || SelectedCult.IsZeroPriceEnabled)
			{
				SoundController.Instance.PlayImmediately("event_blessing", true);
				SelectedCult.Honor();
				SelectedCultView.PlayWorshipAnimation();

				AnalyticsEvent.Custom("Worship", new Dictionary<string, object>()
				{
					{"cult", SelectedCult.ID}
				});
			}
		}
		
		// After the short wait the cult's subscribers and the honor button are refreshed, so the
		// button reflects the state after Honor.
		yield return new WaitForSeconds(.1f);
		SelectedCult.NotifySubscribers();
		UpdateHonorButton();
		yield return null;
	}
	
	public void Select(CultView cultView)
	{
		// The previous cult is notified before SelectedCult changes, so its subscribers refresh as
		// well as the new cult's.
		if (SelectedCult != null) SelectedCult.NotifySubscribers();
		if (SelectedCultView != null) SelectedCultView.Deselect();
		SelectedCult = cultView.GetContext();
		SelectedCultView = cultView;
		SelectedCult.NotifySubscribers();
		UpdateHonorButton();
	}

	protected override void UpdateState()
	{
		if (GameContext.Current.UIState.CultsButtonLoked)
		{
			AvailableCultLabel.gameObject.SetActive(false);
			return;
		}
		// For example, take three cults where one has an active blessing and is not "seth" and the
		// other two are available and affordable: count is 2 and the badge shows "2". When count
		// is 0 the badge is hidden.
		int count = 0;
		foreach (var cult in GameContext.Current.Cults.Values)
		{
			// Сет-иммунитет
			if (cult.IsBlessingActive && cult.ID != "seth") continue;
			if (cult.Available && (cult.IsEnoughResources || cult.IsZeroPriceEnabled))
				count++;
		}
		AvailableCultLabel.gameObject.SetActive(count > 0);
		AvailableCultLabel.text = count.ToString();
	}

	public void ShowInQueue()
	{
		EffectIconAreaViewGui.HideAllTooltips();
		DialogCoroutine.Run(this);
	}
	
	public bool IsActive()
	{
		return cultCanvas.gameObject.activeSelf;
	}
}
