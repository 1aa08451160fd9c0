/*
 * Gives scripted game events one object through which they drive the interface. Each instance
 * wraps the GameEvent it was built for, and calls that need an event pass that wrapped event on to
 * dialog, camera, fullscreen, score and effect code. Other calls forward to popup controllers
 * found in the scene, or write button flags and tooltips into GameContext.Current.UIState, where
 * string ids are matched after lowercasing. Deferred work goes through EffectQueue, tagged with
 * the wrapped event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class UIProxy {
	
    /// <summary>
    /// Wraps the event passed to the constructor; Get() is called each time an event is needed,
    /// including inside queued actions at the moment they run.
    /// </summary>
    private WeakEventWrapper currentEventWrapper;

    public static float TASK_ICON_FADE_TIME = 0.5f;

	/// <summary>
	/// Each instance is tied to one event; every later event-bound call on it uses this wrapper.
	/// </summary>
	public UIProxy(GameEvent ge) {
		currentEventWrapper = new WeakEventWrapper(ge);
	}

	#region common
	public void SwitchToEgypt() {
		GameContext.Current.SwitchToEgypt();
	}

	public void SwitchToCity() {
		GameContext.Current.SwitchToCity();
	}
	#endregion

	#region popups
	/// <summary>
	/// Popup controllers are looked up with FindObjectOfType on every call rather than cached;
	/// opening goes through ShowInQueue and closing through Hide.
	/// </summary>
	public void OpenTechs() {
		UnityEngine.Object.FindObjectOfType<TechController>().ShowInQueue();
	}

	public void CloseTechs() {
		UnityEngine.Object.FindObjectOfType<TechController>().Hide();
	}

    public void OpenBuildings() {
		UnityEngine.Object.FindObjectOfType<BuildController>().ShowInQueue();
    }

	public void CloseBuildings() {
        UnityEngine.Object.FindObjectOfType<BuildController>().Hide();
	}

	public void OpenCults() {
		UnityEngine.Object.FindObjectOfType<CultController>().ShowInQueue();
	}

    /// <summary>
    /// The action is set on the controller before the window is queued; if no root object named
    /// "QuizCanvas" is found, the method returns and the action is never stored.
    /// </summary>
    internal void StartQuiz(UnityAction action)
    {
        GameObject quizWindow = FindObj("QuizCanvas");
        if (quizWindow == null)
        {
            return;
        }
        var controller = quizWindow.GetComponent<QuizController>();
        controller.FinalAction = action;
        controller.ShowInQueue();
    }

    /// <summary>
    /// Checks only root objects, walking scenes from the highest index down to 0, and returns the
    /// first whose name matches exactly, or null when none does.
    /// </summary>
    private GameObject FindObj(string name)
    {
        var count = SceneManager.sceneCount;
        for (int i = count - 1; i >= 0 ; i--)
        {
            GameObject[] rootObjects = SceneManager.GetSceneAt(i).GetRootGameObjects();
            foreach (var rootObject in rootObjects)
            {
                if (rootObject.name == name)
                    return rootObject;
            }
        }
        return null;
    }

    public void CloseCults() {
        UnityEngine.Object.FindObjectOfType<CultController>().Hide();
    }
	#endregion

	#region prompt
	public void OpenPauseMenu() {
		// FindObj also finds inactive root objects, so this works while "MenuCanvas" is hidden.
		FindObj("MenuCanvas").SetActive(true);
	}

	/// <summary>
	/// GameObject.Find searches active objects only, so this expects the menu to be active when
	/// called.
	/// </summary>
	public void ClosePauseMenu() {
		GameObject.Find("MenuCanvas").SetActive(false);
	}

	public void NewGame() {
        GameStateController.NewGame();
	}

	public void BackToMainMenu() {
		GameStateController.Exit();
	}
    #endregion

    #region UIState
    /// <summary>
    /// Goes through SetTooltip's "turn" case, while the lock setters below go through the private
    /// string-based SetButtonLocked.
    /// </summary>
    public void SetTurnButtonTooltip(string text) {
        SetTooltip("turn", text);
    }

    public void SetTurnButtonTextKey(string text) {
        GameContext.Current.UIState.TurnButtonKey = text;
    }

    public void SetTurnButtonLocked(bool locked) {
        SetButtonLocked("turn", locked);
    }

	public void SetTurnButtonLockedByDemo(bool locked) {
		this.SetButtonLocked("turn", locked);
		var uiState = GameContext.Current.UIState;
		uiState.TurnButtonLockedByDemo = true;
	}
	#endregion

	#region effects
    /// <summary>
    /// Effect and notification calls pass their arguments unchanged to UserInterfaceProvider, with
    /// an empty tooltip by default.
    /// </summary>
    public void AddEffect(GameEvent e, string icon, string background, string callback, string tooltip = "", string cellId = null) {
        UserInterfaceProvider.AddEffect(e, icon, background, callback, tooltip, cellId);
    }

    public void AddNotification(GameEvent e, string icon, string background, string callback, string tooltip = "", bool showOnLoad = true) {
        UserInterfaceProvider.AddNotification(e, icon, background, callback, tooltip, showOnLoad);
    }

    public void DeleteEffect(GameEvent e) {
        UserInterfaceProvider.DeleteEffect(e);
    }

    public void HideTooltipForEffect(GameEvent e) {
        UserInterfaceProvider.HideTooltipForEffect(e);
    }

    public void UpdateTooltipForEffect(GameEvent e) {
        UserInterfaceProvider.UpdateTooltipForEffect(e);
    }

    public void DeleteNotification(GameEvent e) {
        UserInterfaceProvider.DeleteNotification(e);
    }
	#endregion
	
	#region dialogs
    /// <summary>
    /// Passes false for the parameter between imageAlign and iconName, so callers of this proxy
    /// cannot change it.
    /// </summary>
    public void CreateDialog(GameEvent eventContext, string title, string text, string image, string imageAlign = "top", string iconName = "") {
        EventDialogController.CreateDialog(eventContext, title, text, image, imageAlign, false, iconName);
    }

    public void AddCloseButton() {
        EventDialogController.AddCloseButton();
    }

    /// <summary>
    /// The bool overloads capture is_locked in a lambda at call time, so the button's lock value
    /// stays fixed; the AddButton2 overloads pass the caller's own delegate instead, which may be
    /// null.
    /// </summary>
    public void AddButton(string text, string tooltip, string callbackName, bool close = true, bool is_locked = false) {
        EventDialogController.AddButton(text, tooltip, callbackName, close, () => is_locked);
    }

    public void AddButton2(string text, string tooltip, string callbackName, bool close = true, Func<bool> isLocked = null)
    {
        EventDialogController.AddButton(text, tooltip, callbackName, close, isLocked);
    }

    public void AddButton(string text, string tooltip, Action callback, bool close = true, bool is_locked = false) {
        EventDialogController.AddButton(text, tooltip, callback, close, () => is_locked);
    }

    public void AddButton2(string text, string tooltip, Action callback, bool close = true, Func<bool> isLocked = null)
    {
        EventDialogController.AddButton(text, tooltip, callback, close, isLocked);
    }

    public void ShowDialog(string header, string message, string calsatroID, string frescoType = "top", string frescoForeground = null) {
        // this internal method uses Event as input, so we get it using our wrapper
        EventDialogController.ShowDialog(currentEventWrapper.Get(), header, message, calsatroID, frescoType, frescoForeground);
    }

    /// <summary>
    /// Index-based setters act on dialog buttons through EventDialogController, unlike the private
    /// string-based SetButtonLocked, which changes UIState flags.
    /// </summary>
    public void SetButtonLocked(int index, bool locked = true, bool forShowedLayout = false) {
        EventDialogController.SetLocked(index, locked, forShowedLayout);
    }

    public void SetButtonTooltip(int index, string tooltip, bool forShowedLayout = false) {
        EventDialogController.SetTooltipForButton(index, tooltip, forShowedLayout);
    }

    public void SetButtonTitle(int index, string title) {
        EventDialogController.SetTitleForButton(index, title);
    }

    public void SetDialogText(string message, bool forShowedLayout = false) {
        EventDialogController.SetTextForDialog(message, forShowedLayout);
    }

    public void SetTextForShownDialog(string message)
    {
        EventDialogController.SetTextForShownDialog(message);
    }

    public void HideDialog() {
        EventDialogController.HideDialog();
    }

    public void ShowDialog(bool lockCloseButton = false) {
        EventDialogController.DisplayCurrent(currentEventWrapper.Get(), lockCloseButton);
    }

    public void SetRightCalsatro(string calsatroId) {
        EventDialogController.DialogController.SetRightCalsatro(calsatroId);
    }

    public bool IsShowedLayoutShown(GameEvent g)
    {
        return EventDialogController.DialogController.IsShowedLayoutShown(g);
    }
	#endregion

	#region buttons
    /// <summary>
    /// Lock and unlock go through the string switch below, so only its ids have an effect; unknown
    /// ids are ignored.
    /// </summary>
    public void LockButton(string buttonName) {
        SetButtonLocked(buttonName, true);
    }

    public void UnlockButton(string buttonName) {
        SetButtonLocked(buttonName, false);
    }

	/// <summary>
	/// The id is lowercased before matching, so "Turn" and "turn" both reach the turn case; an id
	/// without a case, such as "cult_actions", leaves UIState unchanged.
	/// </summary>
	public void SetTooltip(string id, string tooltip) {
		var uistate = GameContext.Current.UIState;
		id = id.ToLower();
		switch (id) {
			case "turn":
				uistate.TurnButtonTooltip = tooltip;
				break;
			case "map":
				uistate.MapButtonTooltip = tooltip;
				break;
			case "cults":
				uistate.CultsButtonTooltip = tooltip;
				break;
			case "techs":
				uistate.TechsButtonTooltip = tooltip;
				break;
			case "buildings":
				uistate.BuildingsButtonTooltip = tooltip;
				break;
			case "menu":
				uistate.MenuButtonTooltip = tooltip;
				break;
			case "add_worker":
				uistate.CreateWorkerTooltip = tooltip;
				break;
			case "del_worker":
				uistate.DeleteWorkerTooltip = tooltip;
				break;
			case "riot":
				uistate.RiotTooltip = tooltip;
				break;
			case "raid":
				uistate.RaidTooltip = tooltip;
				break;
			case "worker_slot":
				uistate.WorkerSlotTooltip = tooltip;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Covers "cult_actions" but not "riot", "raid" or "worker_slot", which have only tooltip
	/// entries.
	/// </summary>
	private void SetButtonLocked(string id, bool locked) {
		var uistate = GameContext.Current.UIState;
		id = id.ToLower();
		switch (id) {
			case "turn":
				uistate.TurnButtonLocked = locked;
				break;
			case "map":
				uistate.MapButtonLocked = locked;
				break;
			case "cults":
				uistate.CultsButtonLoked = locked;
				break;
			case "techs":
				uistate.TechsButtonLocked = locked;
				break;
			case "buildings":
				uistate.BuildingsButtonLocked = locked;
				break;
			case "menu":
				uistate.MenuButtonLocked = locked;
				break;
			case "add_worker":
				uistate.CreateWorkerLocked = locked;
				break;
			case "del_worker":
				uistate.DeleteWorkerLocked = locked;
				break;
			case "cult_actions":
				uistate.CultActionButtonsLocked = locked;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Uses the same id set as SetTooltip, lowercased the same way, and stores the flag as that
	/// tooltip's locked state.
	/// </summary>
	public void SetTooltipLocked(string id, bool locked) {
		var uistate = GameContext.Current.UIState;
		id = id.ToLower();
		switch (id) {
			case "turn":
				uistate.TurnButtonTooltipLocked = locked;
				break;
			case "map":
				uistate.MapButtonTooltipLocked = locked;
				break;
			case "cults":
				uistate.CultsButtonTooltipLocked = locked;
				break;
			case "techs":
				uistate.TechsButtonTooltipLocked = locked;
				break;
			case "buildings":
				uistate.BuildingsButtonTooltipLocked = locked;
				break;
			case "menu":
				uistate.MenuButtonTooltipLocked = locked;
				break;
			case "add_worker":
				uistate.CreateWorkerTooltipLocked = locked;
				break;
			case "del_worker":
				uistate.DeleteWorkerTooltipLocked = locked;
				break;
			case "riot":
				uistate.RiotTooltipLocked = locked;
				break;
			case "raid":
				uistate.RaidTooltipLocked = locked;
				break;
			case "worker_slot":
				uistate.WorkerSlotTooltipLocked = locked;
				break;
			default:
				break;
		}
	}
	#endregion

	#region Map

    /// <summary>
    /// The synchronous overloads hand the wrapped event to LookTo, while the Async overloads pass
    /// no event at all.
    /// </summary>
    public void MoveCameraTo(float x, float y, string map = "current", float scale = 1.0f) {
        MapDragController.Instance.LookTo(currentEventWrapper.Get(), new Vector3(x, y), map, scale);
    }

    public void MoveCameraTo(Vector3 pos, string map = "current", float scale = 1.0f) {
        MapDragController.Instance.LookTo(currentEventWrapper.Get(), pos, map, scale);
    }

    public void MoveCameraToAsync(Vector3 pos, string map = "current", float scale = 1.0f) {
        MapDragController.Instance.LookToAsync(pos, map, scale);
    }

    public void MoveCameraTo(CellContext cell, float scale = 1.0f, Action onStartMove = null) {
        MapDragController.Instance.LookTo(currentEventWrapper.Get(), cell, scale, onStartMove);
    }

    public void MoveCameraToAsync(CellContext cell, float scale = 1.0f) {
        MapDragController.Instance.LookToAsync(cell, scale);
    }

    #endregion

    #region Fullscreen
    ///
    /// Shows fullscreen dialog while pausing event queue
    /// 
    /// image name: src of background image
    /// text : text to display
    /// text_x : x position for text
    /// text_y : y position for text
    /// 
    public void ShowFullScreen(string image_name, string text, float text_x, float text_y, int text_size = 50, string color = null) {
        // Add some FX
        ExecuteInQueue(() => {
            MusicController.instance.DecreaseVolumeDuringWonder();
            SoundController.Instance.PlayImmediately("achievement", false);
        });

        // We need Event for this one, so…
        FullScreenController controller = UnityEngine.Object.FindObjectOfType<FullScreenController>();
        // Show runs immediately, after the music and sound action has been queued; that action
        // itself runs only when EffectQueue reaches it.
        controller.Show(currentEventWrapper.Get(), image_name, text, text_x, text_y, text_size, color);
    }
    #endregion

    #region MainPopups

    /// <summary>
    /// Unlike OpenCults and OpenTechs, these use the controllers' static Instance instead of a
    /// scene search.
    /// </summary>
    public void ShowCultDialog()
    {
        CultController.Instance.ShowInQueue();
    }

    public void ShowTechDialog()
    {
        TechController.Instance.ShowInQueue();
    }

    #region Scoring

    /// <summary>
    /// Forwards every argument in the same order to the dialog controller, with the wrapped event
    /// added first.
    /// </summary>
    public void CreateScoresDialog(
        StartBonusContext firstBonus,
        StartBonusContext secondBonus,
        StartBonusContext thirdBonus,
        StartBonusContext fourthBonus,
        string frescoBackground,
        string calsatro,
        int prologueSumBonus, 
        int totalResult,
        int maximum,
        string whoAreYou,
        string oblivionText,
        string oblivionIcon
    )
    {
        EventDialogController.DialogController
            .CreateScoresDialog
            (currentEventWrapper.Get(),
            firstBonus,
            secondBonus,
            thirdBonus, 
            fourthBonus, 
            frescoBackground,
            calsatro,
            prologueSumBonus, 
            totalResult,
            maximum,
            whoAreYou,
            oblivionText,
            oblivionIcon);
    }

    /// <summary>
    /// Forwards to AddQuestRow, which is spelled differently from this method's name.
    /// </summary>
    public void AddQuesRow(string name, string type)
    {
        EventDialogController.DialogController
            .AddQuestRow(name, type);
    }

    public void ShowExtraIcon(string icon, string tooltip)
    {
        EventDialogController.DialogController
            .ShowExtraIcon(icon, tooltip);
    }

    #endregion

    #endregion

    #region Animations
    /// <summary>
    /// Queues a factory for the coroutine, so the task is activated only when EffectQueue invokes
    /// it, not when this method is called.
    /// </summary>
    public void FadeInTaskIcon(CellContext cell, CellTask task)
    {
        EffectQueue.Add(currentEventWrapper.Get(), () => FadeInTaskIconCourutine(cell, task));
    }

    private IEnumerator FadeInTaskIconCourutine(CellContext cell, CellTask task)
    {
        // If activation fails, a warning with the task name and cell id is logged and the
        // coroutine ends at once.
        if (!cell.ActivateTask(task)) 
        {
            Debug.LogWarningFormat("Failed to find task '{0}' at cell '{1}' (Duplicate?)", task.Name, cell.ID);
            yield break;
        }

        // The counter bounds the wait: it is decremented before each check, so the task state is
        // checked at most 99 times with up to 99 end-of-frame waits, and the abort warning is
        // logged on the 100th pass.
        var count = 100;
        while (true)
        {
            count--; // prevent an endless cycle
            if (count == 0)
            {
                Debug.LogWarning("<color=red>Active task aborted</color>");
                yield break;
            }

            // Finishes only when the task is both active and visible; either flag alone keeps it
            // waiting.
            if (task.Active && task.Visible)
            {
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region Tasks and Quests
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Marks the game as rated and stores the current GlobalConfig version as the last rated one.
    /// </summary>
    public void SetRated()
    {
        GlobalState.Instance.WasEverRated = true;
        GlobalState.Instance.LastRatedVersion = GlobalConfig.Instance.Version;
    }
    #endregion

    #region Queue

    /// <summary>
    /// The callback name is resolved when the queued action runs: the wrapped event is fetched
    /// again at that point, and SafeCall invokes the named callback on it.
    /// </summary>
    public void ExecuteInQueue(string callback) {
        EffectQueue.Add(currentEventWrapper.Get(), () => {
            currentEventWrapper.Get().SafeCall(callback);
        });
    }

    /// <summary>
    /// Queues the delegate as it is, tagged with the wrapped event.
    /// </summary>
    public void ExecuteInQueue(Action callback) {
        EffectQueue.Add(currentEventWrapper.Get(), callback);
    }
    #endregion
}
