/*
 * Shows the in-game menu canvas and sets whether its Load and Save buttons can be used, from the
 * current game state. Awake exposes the most recent instance through a static Instance field.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMenuController : MonoBehaviour, IDialog {
    public Canvas MenuCanvas;
    public UnityEngine.UI.Button LoadButton, SaveButton;

    public static GameMenuController Instance;

    void Awake() {
        Instance = this;
    }

    public bool IsActive() {
        return MenuCanvas.gameObject.activeSelf;
    }

	public void Show() {
        MenuCanvas.gameObject.SetActive(true);
        UpdateButtons();
    }

    /// <summary>
    /// Hides tooltips before the dialog is shown through DialogCoroutine.
    /// </summary>
    public void ShowInQueue() {
        EffectIconAreaViewGui.HideAllTooltips();
        DialogCoroutine.Run(this);
    }

    public void ShowScoresWhenExit() {
        // Calls the configured score-screen function on the "Functions" events object.
        GameContext.Current.Events["Functions"].SafeCall(GlobalConfig.Instance.GenerateScoresScreenExit);
    }

	public void UpdateButtons()
	{
        // Each button is usable only when its action is allowed and save/load is not locked.
        LoadButton.interactable = GameStateController.CanWeLoad() && !GameStateController.SaveLoadLocked;
        SaveButton.interactable = GameStateController.CanWeSave() && !GameStateController.SaveLoadLocked;

        ButtonWithTooltip hint = SaveButton.GetComponent<ButtonWithTooltip>();
        // The save tooltip is shown only when either of these two start bonuses is selected.
        if (GameContext.Current.Bonuses["start_random_lastjudgment"].Selected || GameContext.Current.Bonuses["start_random_predetermination"].Selected) {
            hint.enabled = true;
            hint.TooltipText = LocalizationManager.Get("ui_save_button_start_bonus_tooltip");
        }
        else {
            hint.enabled = false;
        }
    }
}
