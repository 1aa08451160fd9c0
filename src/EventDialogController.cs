/*
 * Builds, queues, shows and tears down modal event dialogs. Static wrappers forward to one scene
 * instance found through Resources. CreateDialog, the battle builders and CreateScoresDialog each
 * instantiate a hidden layout under Content and record it as currentLayout; buttons are then added
 * to that layout, and DisplayDialogInSubQueue hands EffectQueue a lambda that runs ShowCurrent.
 * ShowCurrent makes the layout visible as showedLayout and waits until it is deactivated or
 * destroyed, and HideCurrent destroys showedLayout and reports how long it was shown.
 * currentLayout is the dialog being built and showedLayout the one on screen, so the two differ
 * while another dialog waits in the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventDialogController : MonoBehaviour
{
	//===============================CONFIG==============================
	public InformationLayout HorizontalLayout;
	public InformationLayout VerticalLayout;
	public InformationLayout CalsatroLayout;
	public InformationLayout NoCalsatroLayout;
	public WarLayout warLayout;
	public TwoCalsatroLayout TwoCalsatroLayout;
	public ScoresLayout scoresLayout;

	public GameObject Content;
	public ContentResizer DecoratorResizer;
	public DialogDecorator Decorator;
	public GameObject ButtonPrefab;
	public GameObject CloseButton; 
	public GameObject UnlockFullVersion;
	public GameObject ThanksForPurchase;

	/// <summary>
	/// Time.time of the last accepted dialog-button click; every dialog button shares it, and
	/// clicks within 0.1 seconds of it are dropped by the handler in CreateButton.
	/// </summary>
	private float _clickAt = 0;

	/// <summary>
	/// True from the moment ShowCurrent accepts a layout until its wait loop ends; reset to false
	/// when ShowCurrent rejects a layout.
	/// </summary>
	public static bool isDialogShown = false;
	/// <summary>
	/// Layout most recently built by CreateDialog, BattlePreparation, BattleShowResult or
	/// CreateScoresDialog; the button and text setters target it by default.
	/// </summary>
	public InformationLayout currentLayout { get; private set; }
	/// <summary>
	/// Layout currently on screen, set by ShowCurrent and cleared by HideCurrent.
	/// </summary>
	private InformationLayout showedLayout;

	/// <summary>
	/// Stamped when a dialog becomes visible; HideCurrent subtracts it from the current time to get
	/// the analytics duration.
	/// </summary>
	private DateTime _dialogShowTime;

	private GraphicRaycaster _graphicRaycaster;

	//============================STATIC ACCESS==========================
	private static EventDialogController _dialogController;
	/// <summary>
	/// Finds the instance lazily with Resources.FindObjectsOfTypeAll, which also returns inactive
	/// objects, so lookup works while the dialog object is hidden. Awake is called by hand because
	/// Unity does not run it on an object that has never been active, and ShowCurrent needs the
	/// cached raycaster. Returns null when no instance exists.
	/// </summary>
	public static EventDialogController DialogController
	{
		get
		{
			if (_dialogController == null)
			{
				var dialogControllers = Resources.FindObjectsOfTypeAll<EventDialogController>();
				if (dialogControllers.Length == 0)
				{
					return null;
				}
				_dialogController = dialogControllers[0];
				if (_dialogController != null)
				{
					_dialogController.Awake();
				}
			}
			return _dialogController;
		}
	}

	/// <summary>
	/// Destroys the shown layout, hides the controller and restores background music; close buttons
	/// use it as their default handler.
	/// </summary>
	public static void HideDialog()
	{
		DialogController.HideCurrent();
		MusicController.instance.SwitchMusicFromEventToBG();
	}

	/// <summary>
	/// Queues whatever layout was built last, so it has to follow the CreateDialog call for the
	/// same event.
	/// </summary>
	public static void DisplayCurrent(GameEvent ge, bool lockCloseButton = false)
	{
		DisplayDialogInSubQueue(ge, DialogController.currentLayout, lockCloseButton);
	}

	public static void DisplayDialogInSubQueue(GameEvent ge, InformationLayout layout, bool lockCloseButton = false)
	{
		// The layout is captured at queue time, so building another dialog later does not change
		// which one this entry shows.
		EffectQueue.Add(ge, () => DialogController.ShowCurrent(layout, lockCloseButton));
	}

	public static void DisplayDialog(InformationLayout layout)
	{
		// Same as DisplayDialogInSubQueue, but the entry is not tied to an event.
		EffectQueue.Add(() => DialogController.ShowCurrent(layout));
	}

	/// <summary>
	/// Maps a fresco type to a layout prefab: "left" gives VerticalLayout, "raid" gives
	/// TwoCalsatroLayout, and "top", null or any unmatched value such as "bottom" falls through to
	/// HorizontalLayout.
	/// </summary>
	private static InformationLayout GetLayout(string frescoType)
	{
		var layout = DialogController.HorizontalLayout;
		switch (frescoType)
		{
			case "left":
				layout = DialogController.VerticalLayout;
				break;
			case "tech":
				layout = DialogController.CalsatroLayout;
				break;

			case "raid":
				layout = DialogController.TwoCalsatroLayout;
				break;

			case "no_calsatro":
				layout = DialogController.NoCalsatroLayout;
				break;

			case "top":
			default:
				layout = DialogController.HorizontalLayout;
				break;
		}

		return layout;
	}

		/// <summary>
		/// Builds a hidden dialog without queuing it; callers then add buttons with AddButton and
		/// queue it with DisplayCurrent.
		/// </summary>
		public static void CreateDialog(GameEvent e, string header, string message, string calsatroId, string frescoType = "top", bool useAnimatedFresco = false, string frescoForeground = null)
	{
		DialogController.CreateDialog(e, header, message, calsatroId, GetLayout(frescoType), useAnimatedFresco, frescoForeground);
	}

	public static void AddCloseButton(Action callback = null)
	{
		DialogController.CreateCloseButton(callback);
	}

	public static void ModifyRedCrossCloseButton(bool interactable, Action callback = null)
	{
		DialogController.EditRedCrossCloseButton(interactable, callback);
	}

	/// <summary>
	/// When clicked, invokes the method named callbackName on the dialog's event through SafeCall.
	/// </summary>
	public static void AddButton(string text, string tooltip, string callbackName, bool close = true, Func<bool> isLocked = null)
	{
		DialogController.CreateButton(text, tooltip, callbackName, close, isLocked);
	}

	public static void AddButton(string text, string tooltip, Action callback, bool close = true, Func<bool> isLocked = null)
	{
		DialogController.CreateButton(text, tooltip, null, close, isLocked, callback);
	}

	/// <summary>
	/// index counts the children of ButtonsGroup in creation order, so an auto close button added
	/// earlier also occupies an index.
	/// </summary>
	public static void SetLocked(int index, bool l, bool forShowedLayout = false)
	{
		DialogController.SetButtonLocked(index, l, forShowedLayout);
	}
	public static void SetTooltipForButton(int index, string tooltip, bool forShowedLayout = false)
	{
		DialogController.SetButtonTooltip(index, tooltip, forShowedLayout);
	}

	public static void SetTitleForButton(int index, string title)
	{
		DialogController.SetButtonTitle(index, title);
	}

	public static void SetTextForDialog(string message, bool forShowedLayout = false)
	{
		DialogController.SetDialogText(message, forShowedLayout);
	}

	public static void SetTextForShownDialog(string message)
	{
		DialogController.SetShownDialogText(message);
	}


	/// <summary>
	/// One-step variant: builds the dialog, appends a Close button and queues it.
	/// </summary>
	public static void ShowDialog(GameEvent e, string header, string message, string calsatroId, string layout, string frescoForeground = null)
	{
		DialogController.ShowDialog(e, header, message, calsatroId, GetLayout(layout), frescoForeground: frescoForeground);
	}


	//================================IMPLEMENTATION ============
	void Awake()
	{
		// Also reached from the DialogController getter, so it may run twice; it only caches a
		// component.
		this._graphicRaycaster = GetComponent<GraphicRaycaster>();
	}
	/// <summary>
	/// Buffer reused for every raycast in ShowCurrent instead of allocating a list per click.
	/// </summary>
	List<RaycastResult> _raycastResult = new List<RaycastResult>();
	void ShowDialog(GameEvent e, string header, string message, string calsatroId, InformationLayout layout, bool useAnimatedFresco = false, string frescoForeground = null)
	{
		this.CreateDialog(e, header, message, calsatroId, layout, useAnimatedFresco, frescoForeground);
		CreateCloseButton();
		DisplayDialogInSubQueue(e, currentLayout);
	}

	public void CreateDialog(GameEvent e, string header, string message, string calsatroId, InformationLayout layout, bool useAnimatedFresco, string frescoForeground)
	{
		// The instance starts inactive under Content and is shown only by ShowCurrent, so several
		// built dialogs can sit there at once while queued.
		var go = Instantiate(layout);
		go.transform.SetParent(Content.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.gameObject.SetActive(false);
		go.currentGameEvent = e;
		currentLayout = go;

		// Null or empty text becomes empty; any other text is trimmed.
		go.Header.text = string.IsNullOrEmpty(header) ? string.Empty : header.Trim();
		go.Message.text = string.IsNullOrEmpty(message) ? string.Empty : message.Trim();
		if (go.Calsatro != null)
		{
			// Looks up the portrait in the regular provider first and falls back to the tech
			// provider when that returns null.
			go.Calsatro.sprite = CalsatroProvider.GetIcon(calsatroId) ?? TechCalsatroProvider.GetIcon(calsatroId);
		}
		if (go.FrescoForeground != null)
		{
			// The foreground stays hidden unless an id is given.
			go.FrescoForeground.enabled = false;
			if (!string.IsNullOrEmpty(frescoForeground))
			{
				go.FrescoForeground.sprite = CalsatroProvider.GetIcon(frescoForeground);
				go.FrescoForeground.enabled = true;
			}
		}

		// Button indexes used by SetLocked and the other setters count from this emptied group.
		go.ButtonsGroup.DeleteAllChildrenImmediate();
	}

	public void SetRightCalsatro(string calsatroId)
	{
		// Ignored unless the layout being built is a TwoCalsatroLayout.
		if (currentLayout is TwoCalsatroLayout)
		{
			(currentLayout as TwoCalsatroLayout).SecondCalsatro.sprite = CalsatroProvider.GetIcon(calsatroId);
		}
	}


	/// <summary>
	/// Rewires the red cross to callback, or to HideDialog when none is given. It also adds a
	/// localized Close button named auto_close_button to the current layout, which ShowCurrent
	/// looks up by that name to lock it. The added button always calls HideDialog, whatever
	/// callback is.
	/// </summary>
	public void CreateCloseButton(Action callback = null)
	{
		var clb = CloseButton.GetComponent<Button>();
		clb.onClick.RemoveAllListeners();
		if (callback != null)
		{
			clb.onClick.AddListener(() => callback());
		}
		else
		{
			clb.onClick.AddListener(HideDialog);
		}
		CloseButton.GetComponent<ClickSound>().Apply();
		var go = Instantiate(ButtonPrefab);
		go.name = "auto_close_button";
		go.transform.SetParent(currentLayout.ButtonsGroup.transform);
		go.transform.localScale = Vector3.one;
		var text = go.GetComponentInChildren<TooltipView>(true);
		text.text = LocalizationManager.Get("ui_close_button_tooltip");

		go.GetComponentInChildren<LocalizeText>().LocalizationKey = "ui_close_button";
		go.GetComponent<ButtonWithTooltip>().UseSpecialTooltipLogic = false;
		go.GetComponent<ButtonWithTooltip>().IsDialogButton = true;
		go.GetComponent<Button>().onClick.AddListener(HideDialog);
	}

	/// <summary>
	/// Same rewiring as CreateCloseButton without adding a button. ShowCurrent resets interactable
	/// from lockCloseButton every time a dialog is displayed.
	/// </summary>
	public void EditRedCrossCloseButton(bool interactable, Action callback = null)
	{
		var closeButton = this.CloseButton.GetComponent<Button>();
		closeButton.interactable = interactable;

		closeButton.onClick.RemoveAllListeners();
		if (callback != null)
		{
			closeButton.onClick.AddListener(() => callback());
		}
		else
		{
			closeButton.onClick.AddListener(HideDialog);
		}
		CloseButton.GetComponent<ClickSound>().Apply();
	}

	/// <summary>
	/// Binds Escape key release to the button; only closing buttons get this.
	/// </summary>
	private static void BindEscapeKey(GameObject go)
	{
		var bindKey = go.AddComponent<BindKey>();
		bindKey.Key = KeyCode.Escape;
		bindKey.Event = BindKey.KeyEvent.GetKeyUp;
	}

	public void CreateButton(string text, string tooltip, string callbackName, bool close = true, Func<bool> isLocked = null, Action callback = null)
	{
		var go = Instantiate(this.ButtonPrefab);
		go.transform.SetParent(currentLayout.ButtonsGroup.transform);
		go.transform.localScale = Vector3.one;

		// LocalizeText is switched off before the caller's literal text is assigned.
		go.GetComponentInChildren<LocalizeText>().enabled = false;
		go.GetComponentInChildren<Text>().text = ReplaceColors(text);
		var button = go.GetComponent<ButtonWithTooltip>();
		button.TooltipText = tooltip;
		// A missing lock predicate means the button is never locked.
		button.IsLocked = isLocked ?? (() => false);
		button.UpdateLockedState();
		button.IsDialogButton = true;

		// Listeners fire in the order they were added, so for closing buttons the dialog is
		// already hidden when the callback runs, and the debounce below guards only the callback,
		// not the hide.
		if (close)
		{
			BindEscapeKey(go);
			go.GetComponent<Button>().onClick.AddListener(HideDialog);
		}
		// Captured now, so the click reaches the event this button was built for even after
		// currentLayout moves to another dialog.
		var currEvent = currentLayout.currentGameEvent;
		go.GetComponent<Button>().onClick.AddListener(() =>
		{
			// Debounce: with the last accepted click at 5.00, a click at 5.05 is ignored and one
			// at 5.10 or later goes through.
			if (_clickAt + 0.1f > Time.time)
			{
				return;
			}
			_clickAt = Time.time;
			if (callback != null)
			{
				callback();
			}
			else
			{
				currEvent.SafeCall(callbackName);
			}
		});
	}

	/// <summary>
	/// Rewrites named color tags to hex, e.g. "&lt;color=red&gt;Lose&lt;/color&gt;" becomes
	/// "&lt;color=#ff3f3fff&gt;Lose&lt;/color&gt;"; only the exact lowercase, unquoted tag forms
	/// match.
	/// </summary>
	private string ReplaceColors(string result)
	{
		result = ChangeColor(result, "green", "#00ff00ff");
		result = ChangeColor(result, "red", "#ff3f3fff");
		result = ChangeColor(result, "blue", "#60b0f4ff");
		result = ChangeColor(result, "gray", "#bebebeff");
		result = ChangeColor(result, "purple", "#FF00E3FF");
		result = ChangeColor(result, "magenta", "#ee72ffFF");
		return result;
	}
	private string ChangeColor(string s, string old_color, string new_color)
	{
		return s.Replace(string.Format("<color={0}>", old_color), string.Format("<color={0}>", new_color));
	}

	/// <summary>
	/// Target: showedLayout when asked for and present, else currentLayout, else the topmost active
	/// layout under Content. An index past the child count is ignored.
	/// </summary>
	public void SetButtonLocked(int index, bool locked = true, bool forShowedLayout = false)
	{
		var layout = forShowedLayout && showedLayout != null ? showedLayout : currentLayout;
		if (layout == null)
		{
			layout = FindShownLayout();
		}

		if (layout == null)
		{
			Debug.LogError("Failed to find shown layout");
			return;
		}
		if (index < layout.ButtonsGroup.transform.childCount)
		{
			var go = layout.ButtonsGroup.transform.GetChild(index).GetComponent<ButtonWithTooltip>();
			// Locked means not interactable.
			go.Interactable = !locked;
		}
	}

	public void SetButtonTooltip(int index, string tooltip, bool forShowedLayout = false)
	{
		var layout = forShowedLayout && showedLayout != null ? showedLayout : currentLayout;
		if (layout == null)
		{
			layout = FindShownLayout();
		}

		if (layout == null)
		{
			Debug.LogError("Failed to find shown layout");
			return;
		}
		if (index < layout.ButtonsGroup.transform.childCount)
		{
			var go = layout.ButtonsGroup.transform.GetChild(index).GetComponent<ButtonWithTooltip>();
			go.TooltipText = tooltip;
		}
	}

	public void SetButtonTitle(int index, string title)
	{
		// Unlike the other setters, uses currentLayout only, with no fallback.
		if (index < currentLayout.ButtonsGroup.transform.childCount)
		{
			var go = currentLayout.ButtonsGroup.transform.GetChild(index).GetComponentInChildren<Text>();
			go.text = title;
		}
	}

	public void SetDialogText(string message, bool forShowedLayout = false)
	{
		var layout = forShowedLayout && showedLayout != null ? showedLayout : currentLayout;
		if (layout == null)
		{
			layout = FindShownLayout();
		}

		if (layout == null)
		{
			Debug.LogError("Failed to find shown layout");
			return;
		}
		// Trim is called on message, so it must not be null.
		layout.Message.text = message.Trim();
	}

	public void SetShownDialogText(string message)
	{
		var layout = FindShownLayout();
		if (layout != null)
		{
			layout.Message.text = message.Trim();
		}
	}

	/// <summary>
	/// Walks Content's children from last to first, so the most recently added active layout wins;
	/// inactive, still-queued layouts are skipped.
	/// </summary>
	private InformationLayout FindShownLayout()
	{
		for (var i = Content.transform.childCount - 1; i >= 0; i--)
		{
			var child = Content.transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			var layout = child.GetComponent<InformationLayout>();
			if (layout == null)
			{
				continue;
			}
			return layout;
		}

		return null;
	}

	/// <summary>
	/// Does nothing when no dialog is shown. The event id is "unknown" when the layout has no
	/// event. The cast truncates, so a dialog shown for 0.9 seconds gives 0 and sends no analytics.
	/// </summary>
	private void HideCurrent()
	{
		if (showedLayout == null)
		{
			return;
		}
		var go = showedLayout;
		var eventId = "unknown";
		if (go.currentGameEvent != null)
		{
			eventId = go.currentGameEvent.ID;
		}
		// Deactivating the layout ends ShowCurrent's wait loop on its next frame.
		go.gameObject.SetActive(false);
		go.currentGameEvent = null;
		Destroy(go.gameObject);
		// Hides the whole controller; ShowCurrent reactivates it for the next dialog.
		this.gameObject.SetActive(false);
		showedLayout = null;
		var duration = (int)(DateTime.Now - _dialogShowTime).TotalSeconds;
		if (duration > 0)
		{
			AnalyticsEvent.Custom(
				"Dialog show time",
				new Dictionary<string, object>() { { "eventId", eventId }, { "time", duration } });
		}
	}

	/// <summary>
	/// Rejects a null layout or one without a RectTransform, then displays it and yields every
	/// frame until the layout is deactivated or destroyed.
	/// </summary>
	private IEnumerator ShowCurrent(InformationLayout layout, bool lockCloseButton = false)
	{
		if (layout == null)
		{
			isDialogShown = false;
			Debug.LogError("ShowCurrent: layout is null");
			yield break;
		}

		if (layout.GetComponent<RectTransform>() == null)
		{
			isDialogShown = false;
			Debug.LogError("ShowCurrent: layout RectTransform is null");
			yield break;
		}

		isDialogShown = true;
		Assets.Utils.MapTooltipLayerSwitcher.Instance.SwitchLayer(false);

		//Instantiate ButtonsController if it not loaded
		var buttonsController = ButtonsController.Instance;
		// Falls back to a scene search when the singleton is not set; MarkDirty is called both
		// when the dialog opens and when it closes.
		if (buttonsController == null)
		{
			buttonsController = FindObjectOfType<ButtonsController>();
		}
		buttonsController.MarkDirty();

		showedLayout = layout;

		// The decorator frame is sized to the layout's RectTransform.
		DecoratorResizer.Content = layout.GetComponent<RectTransform>();

		Decorator.Show(true);


		var buttonsGroup = layout.ButtonsGroup.GetComponent<Transform>();
		// Lock predicates are evaluated again at display time, not only at creation; an empty
		// button group is hidden entirely.
		var hasButtons = buttonsGroup.childCount > 0;
		if (hasButtons)
		{
			for (var i = 0; i < buttonsGroup.childCount; i++)
			{
				buttonsGroup.GetChild(i).GetComponent<ButtonWithTooltip>().UpdateLockedState();
			}
		}

		layout.ButtonsGroup.SetActive(hasButtons);

		var clb = CloseButton.GetComponent<Button>();
		// lockCloseButton disables both the red cross and the auto close button; other buttons are
		// unaffected. Without it the red cross is re-enabled on every display.
		clb.interactable = !lockCloseButton;
		if (lockCloseButton)
		{
			var bClose = layout.ButtonsGroup.GetComponent<Transform>().FindChild("auto_close_button");
			if (bClose != null)
			{
				var bCloseButton = bClose.GetComponent<ButtonWithTooltip>();
				bCloseButton.Interactable = false;
			}
		}

		layout.gameObject.SetActive(true);
		this.gameObject.SetActive(true);

		// Battle dialogs switch to battle music; HideDialog switches back.
		if (layout is WarLayout)
		{
			MusicController.instance.SwitchMusic("battle");
		}

		_dialogShowTime = DateTime.Now;

		if (layout.currentGameEvent != null)
		{
			GlobalState.Instance.LastSeenEvent = layout.currentGameEvent.ID;
		}

		//waiting for closing event 
		while (layout != null && layout.gameObject.activeSelf)
		{
			if (Input.GetMouseButtonDown(0))
			{
				var pointer = new PointerEventData(EventSystem.current);
				_raycastResult.Clear();
				pointer.position = Input.mousePosition;
				this._graphicRaycaster.Raycast(pointer, this._raycastResult);
				var hitSomeTooltip = false;
				foreach (var rayCastResult in this._raycastResult)
				{
					if (rayCastResult.gameObject.name.IndexOf("button", StringComparison.OrdinalIgnoreCase) > 0)
					{
						hitSomeTooltip = true;
						break;
					}
				}
				if (!hitSomeTooltip)
				{
					ButtonWithTooltip.HideTooltip();
				}
			}
			yield return null;
		}
		// Runs once the layout is closed, restoring map tooltips and refreshing the buttons
		// controller.
		isDialogShown = false;
		Assets.Utils.MapTooltipLayerSwitcher.Instance.SwitchLayer(true);
		buttonsController.MarkDirty();
	}

	/// <summary>
	/// True only if the dialog on screen belongs to g.
	/// </summary>
	public bool IsShowedLayoutShown(GameEvent g)
	{
		if (showedLayout == null)
		{
			return false;
		}
		return showedLayout.currentGameEvent == g;
	}

	/// <summary>
	/// Builds a battle dialog and queues it tied to locker; its close buttons are locked unless the
	/// player attacked.
	/// </summary>
	public void BattlePreparation(GameEvent locker, SocietyContext society, CombatArgs args)
	{
		var go = Instantiate(warLayout);
		go.transform.SetParent(Content.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.gameObject.SetActive(false);
		(go as WarLayout).Preparation(society, args);
		currentLayout = go;

		DisplayDialogInSubQueue(locker, go, !args.PlayerAttacked);
	}

	/// <summary>
	/// Acts on the layout on screen, which must be a WarLayout, so it expects BattlePreparation's
	/// dialog to be showing.
	/// </summary>
	public void BattleStart(CombatArgs args)
	{

		(showedLayout as WarLayout).StartBattle(args);
	}

	public void BattleShowResult(CombatArgs args, Action onClose)
	{
		(showedLayout as WarLayout).ShowResult(args, onClose);
	}

	/// <summary>
	/// Result-only battle dialog, queued without locking its close buttons.
	/// </summary>
	public void BattleShowResult(GameEvent locker, CombatArgs args, Action onClose)
	{
		var go = Instantiate(warLayout);
		go.transform.SetParent(Content.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.gameObject.SetActive(false);
		(go as WarLayout).ShowResultWithoutPreparation(args, onClose);
		currentLayout = go;

		DisplayDialogInSubQueue(locker, go);
	}

	public void BattleHide()
	{
		HideDialog();
	}

	/// <summary>
	/// Builds a hidden scores layout without queuing it. AddQuestRow and ShowExtraIcon act on
	/// currentLayout, so they have to run before another dialog is built.
	/// </summary>
	public void CreateScoresDialog(GameEvent e, StartBonusContext firstBonus, StartBonusContext secondBonus,
		StartBonusContext thirdBonus, StartBonusContext fourthBonus, string frescoBackground, string calsatro,
		int prologueSumBonus, int totalResult, int maximum, string whoAreYou, 
		string oblivionText, string oblivionIcon)
	{
		var go = Instantiate(scoresLayout);
		go.transform.SetParent(Content.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.currentGameEvent = e;
		go.gameObject.SetActive(false);
		currentLayout = go;

		go.Calsatro.sprite = CalsatroProvider.GetIcon(calsatro);
		go.FrescoBackground.sprite = CalsatroProvider.GetIcon(frescoBackground);
		go.HideExtraIcon();

		InitBonusIcon(firstBonus, go.Icon1);
		InitBonusIcon(secondBonus, go.Icon2);
		InitBonusIcon(thirdBonus, go.Icon3);
		InitBonusIcon(fourthBonus, go.Icon4);
		InitBonusIcon(oblivionText, oblivionIcon, go.Icon5);

		// Positive prologue bonus 3 shows as green "+3", -2 as red "-2", zero as plain "0".
		go.PrologueScore.text = prologueSumBonus.ToString();
		if (prologueSumBonus > 0)
		{
			go.PrologueScore.text = string.Format("<color=green>+{0}</color>", prologueSumBonus);
		}
		if (prologueSumBonus < 0)
		{
			go.PrologueScore.text = string.Format("<color=red>{0}</color>", prologueSumBonus);
		}
		go.QuestsContainer.DeleteAllChildren();

		var total = LocalizationManager.Get("general_scores_descr8");
		var part2 = " <color={0}>{1}/{2}</color>";
		var part2Temp = string.Empty;
		// The sign of totalResult picks white, green or red; e.g. 12 out of 20 appends "
		// <color=green>12/20</color>".
		if (totalResult == 0)
		{
			part2Temp = string.Format(part2, "white", totalResult, maximum);
		}
		else if (totalResult > 0)
		{
			part2Temp = string.Format(part2, "green", totalResult, maximum);
		}
		else
		{
			part2Temp = string.Format(part2, "red", totalResult.ToString(), maximum);
		}

		total += part2Temp;
		go.Total.text = total;

		go.Message.text = LocalizationManager.Get("general_scores_descr9", GameContext.Current.Username, whoAreYou);
		// The same total and verdict strings are passed to ScreenshotTaker.
		ScreenshotTaker.GameResultTotalText = part2Temp;
		ScreenshotTaker.GameResultVerdictText = go.Message.text;
		go.ButtonsGroup.DeleteAllChildren();

	}

	/// <summary>
	/// Fills one fixed bonus slot; bonus must not be null.
	/// </summary>
	private static void InitBonusIcon(StartBonusContext bonus, ScoresIconView iconView)
	{
		iconView.Icon.sprite = IconProvider.GetIcon(bonus.IconID);
		const string descriptionText = "<color=blue>{0}</color>\n{1}";
		iconView.TooltipText = string.Format(descriptionText, LocalizationManager.Get(bonus.Name), LocalizationManager.Get(bonus.Description));
	}

	/// <summary>
	/// The optional slot is hidden when tooltipText is null or empty.
	/// </summary>
	private static void InitBonusIcon(string tooltipText, string iconId, ScoresIconView iconView)
	{
		if (string.IsNullOrEmpty(tooltipText))
		{
			iconView.gameObject.SetActive(false);
			return;
		}

		iconView.Icon.sprite = IconProvider.GetIcon(iconId);
		iconView.TooltipText = tooltipText;
		iconView.gameObject.SetActive(true);
	}

	public void AddQuestRow(string name, string type)
	{
		(currentLayout as ScoresLayout).AddQuestRow(name, type);
	}

	public void ShowExtraIcon(string icon, string tooltip)
	{
		(currentLayout as ScoresLayout).ShowExtraIcon(icon, tooltip);
	}

	#region Buy full version

	public void ShowBuyFullVersionDialog()
	{
		UnlockFullVersion.SetActive(true);
	}
	/// <summary>
	/// Closing the offer runs the "GeneralDemo" event.
	/// </summary>
	public void HideBuyFullVersionDialog()
	{
		UnlockFullVersion.SetActive(false);
		GameContext.Current.RunEvent("GeneralDemo", null);
	}

	/// <summary>
	/// Does nothing when no purchaser instance exists.
	/// </summary>
	public void OpenStore()
	{
		var store = Assets.Utils.Purchaser.Instance;
		if (store != null)
		{
			store.BuyNonConsumable();
		}
	}

	/// <summary>
	/// Unlocks the game through GameController, then replaces the offer panel with the thank-you
	/// panel.
	/// </summary>
	public void OnPurchase()
	{
		GameController.OnGamePurchase();
		UnlockFullVersion.SetActive(false);
		ThanksForPurchase.SetActive(true);
	}
	#endregion
}
