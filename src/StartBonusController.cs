/*
 * Builds a two-step start dialog: first a grid of game parameters, then a grid of bonuses. Each
 * step is a list of StartBonus from the game model, shown as BonusView copies placed in four
 * columns by their Column value. SetState records the step, and Prepare rebuilds the views, the
 * name field, the button handlers and the headers for it. Selecting a view clears the other
 * selections in its column, so each column holds one choice. resubscribe pairs each context with
 * its view so that Show can subscribe or unsubscribe them, and Play checks the name, reloads
 * configs and hands over to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class StartBonusController : MonoBehaviour {

    public enum MenuState
    {
        GameParams,
        Bonus
    }

    public BonusView BonusView;
    public TooltipView Tooltip;

    public Transform firstColumn;
    public Transform secondColumn;
    public Transform thirdColumn;
    public Transform fourthColumn;
    public InputField UsernameField;

    public Canvas bonusCanvas;

    /// <summary>
    /// Replaced on every Prepare, so Show(false) has to run before SetState, or the old pairs are
    /// never unsubscribed.
    /// </summary>
    private Dictionary<StartBonusContext, BonusView> resubscribe;

    public Button PlayButton;
    public Button BackButton;
    public Text DialogHeader;
    public Text[] ColumnHeaders;

    private MenuState _state;

    /// <summary>
    /// True once the typed name differs from LastUsername; while it is set, Prepare keeps the typed
    /// text instead of overwriting it.
    /// </summary>
    bool _nameChanged = false;

    /// <summary>
    /// With no call here, _state keeps its default value, GameParams.
    /// </summary>
    public void SetState(MenuState newState)
    {
        _state = newState;
        Prepare();
    }

    void Prepare()
    {
        resubscribe = new Dictionary<StartBonusContext, BonusView>();
        // Maps load asynchronously only during this model read; the flag is switched back off
        // right after.
        GameModelProvider.LoadMapsAsync = true;
        List<StartBonus> curBonus;

        if (_state == MenuState.GameParams)
            curBonus = GameModelProvider.GetGameModel().GameParams;
        else
            curBonus = GameModelProvider.GetGameModel().Bonuses;

        GameModelProvider.LoadMapsAsync = false;

        // Old views are destroyed before the new ones are added; Unity's Destroy takes effect at
        // the end of the frame.
        DeleteViews(firstColumn);
        DeleteViews(secondColumn);
        DeleteViews(thirdColumn);
        DeleteViews(fourthColumn);

        // Sorts by Row so views are appended to their columns top to bottom; List.Sort is
        // unstable, so entries with equal rows can come in any order.
        curBonus.Sort(delegate(StartBonus s1, StartBonus s2)
        {
            return s1.Row.CompareTo(s2.Row);
        });
        foreach (var bonus in curBonus)
        {
            StartBonusContext sbc = new StartBonusContext(bonus);
            BonusView newBonus = Instantiate(BonusView);
            newBonus.BindWith(sbc);
            resubscribe.Add(sbc, newBonus);
            newBonus.Tooltip = Tooltip;
            newBonus.OnSelected += Selected;
            // Columns 1 to 3 map directly; any other value, such as 0 or 5, goes to the fourth
            // column.
            switch (sbc.Column)
            {
                case 1:
                    newBonus.transform.SetParent(firstColumn);
                    break;
                case 2:
                    newBonus.transform.SetParent(secondColumn);
                    break;
                case 3:
                    newBonus.transform.SetParent(thirdColumn);
                    break;
                default:
                    newBonus.transform.SetParent(fourthColumn);
                    break;
            }

            // Reset after SetParent, which by default keeps the world transform, so each view
            // starts at its parent's origin at unit scale.
            newBonus.transform.localScale = Vector3.one;
            newBonus.transform.localPosition = Vector3.zero;
        }

        // Falls back to a localized default name and stores it as LastUsername.
        if (string.IsNullOrEmpty(GlobalState.Instance.LastUsername))
            GlobalState.Instance.LastUsername = LocalizationManager.Get("quiz_narmer");

        if (!_nameChanged)
        {
            UsernameField.text = GlobalState.Instance.LastUsername;
        }

        // Prepare runs on every state change, so old listeners are removed first; otherwise each
        // call would add another OnUserNameChanged.
        UsernameField.onValueChanged.RemoveAllListeners();
        UsernameField.onValueChanged.AddListener(OnUserNameChanged);

        UpdatePlayButton();

        // Cleared for the same reason: in the parameters step Back closes the dialog, and in the
        // bonus step it returns to the parameters.
        BackButton.onClick.RemoveAllListeners();

        switch (_state)
        {
            case MenuState.GameParams:
                BackButton.onClick.AddListener(Back);
                DialogHeader.text = LocalizationManager.Get("ui_game_parameters_title");
                break;
            case MenuState.Bonus:
                BackButton.onClick.AddListener(BackToGameParams);
                DialogHeader.text = LocalizationManager.Get("ui_bonus_title");
                break;
        }

        BackButton.GetComponent<ClickSound>().Apply();

        SetColumnHeaders(_state);
    }

    void OnUserNameChanged(string value)
    {
        // Typing the stored name back in clears the flag again.
        _nameChanged = value != GlobalState.Instance.LastUsername;
    }

    /// <summary>
    /// Show(true) subscribes each context to its view and Show(false) unsubscribes it; then the
    /// canvas is toggled.
    /// </summary>
    public void Show(bool show = true)
    {
        if (show)
            foreach (var pair in resubscribe)
                pair.Key.SubscribeView(pair.Value);
        else
            foreach (var pair in resubscribe)
                pair.Key.UnsubscribeView(pair.Value);

        bonusCanvas.gameObject.SetActive(show);
    }

    /// <summary>
    /// Deselects every view in the context's column, then selects this one, so a column holds at
    /// most one selected context; a Column outside 1 to 4 is only logged, with nothing deselected.
    /// </summary>
    public void Selected(StartBonusContext sbc)
    {
        switch (sbc.Column)
        {
            case 1:
                DeselectAll(firstColumn);
                break;
            case 2:
                DeselectAll(secondColumn);
                break;
            case 3:
                DeselectAll(thirdColumn);
                break;
            case 4:
                DeselectAll(fourthColumn);
                break;
            default:
                Debug.Log("Wrong column in started bonus " + sbc.ID);
                break;
        }
        sbc.Selected = true;
        UpdatePlayButton();
    }

    /// <summary>
    /// The parameters step gets "next" wired to SelectBonus, and the bonus step gets "play" wired
    /// to Play; listeners are cleared first because this runs on every Prepare and every selection.
    /// </summary>
    void UpdatePlayButton()
    {
        PlayButton.onClick.RemoveAllListeners();
        var curBonus = _state == MenuState.GameParams ? GameModelProvider.GetGameModel().GameParams : GameModelProvider.GetGameModel().Bonuses;
        if (_state == MenuState.Bonus)
        {
            ChangeButtonText(PlayButton, "ui_play");
            PlayButton.onClick.AddListener(Play);
        }
        else
        {
            ChangeButtonText(PlayButton, "ui_next");
            PlayButton.onClick.AddListener(SelectBonus);
        }

        PlayButton.GetComponent<ClickSound>().Apply();
    }

    void DeselectAll(Transform columnObject)
    {
        // Looks at direct children only and clears Selected on each view's context.
        foreach (Transform child in columnObject)
        {
            var bonusView = child.GetComponent<BonusView>();
            if (bonusView != null)
                bonusView.GetContext().Selected = false;
        }
    }

    void DeleteViews(Transform columnObject)
    {
        // Finds active views anywhere below the column and destroys their game objects.
        var viewsToDestroy = columnObject.GetComponentsInChildren<BonusView>();
        foreach (var view in viewsToDestroy)
        {
            Destroy(view.gameObject);
        }
    }

    public void Play()
    {
        // An empty name flashes the placeholder and stops; a name of only spaces passes here and
        // is replaced below by the localized no-name text, while LastUsername still stores the raw
        // spaces.
        if (String.IsNullOrEmpty(UsernameField.text))
        {
            StartCoroutine(EnterNameNotification());
            return;
        }

        // Runs before the username is written, so the name is set on the model as it stands after
        // the reload.
        GameModelProvider.ReloadConfigsByGameParams();

        GameModelProvider.GetGameModel().Username = UsernameField.text;

        if (GameModelProvider.GetGameModel().Username.Trim().Equals(string.Empty))
            GameModelProvider.GetGameModel().Username = LocalizationManager.Get("ui_noname");
        
        GlobalState.Instance.LastUsername = UsernameField.text;
        // Closes the dialog before the main menu shows the tutorial question.
        Back();

        FindObjectOfType<MainMenuController>().ShowTutorialQuestion();
    }

    /// <summary>
    /// t advances five times faster than real time and stops at 6, so the effect lasts 1.2 s;
    /// PingPong(t, 1) swings 0 to 1 and back three times, giving three red flashes before the old
    /// colour is restored.
    /// </summary>
    IEnumerator EnterNameNotification()
    {
        var placeholder = UsernameField.placeholder;
        var oldColor = placeholder.color;
        var newColor = Color.red;
        var t = 0f;
        while (t < 6)
        {
            placeholder.color = Color.Lerp(oldColor, newColor, Mathf.PingPong(t, 1));
            yield return null;
            t += Time.deltaTime * 5;
        }
        placeholder.color = oldColor;
    }

    public void Back()
    {
        bonusCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Order matters: unsubscribe the current pairs, rebuild for bonuses, then subscribe the new
    /// pairs.
    /// </summary>
    public void SelectBonus()
    {
        Show(false);
        SetState(MenuState.Bonus);
        Show(true);
    }

    /// <summary>
    /// Same sequence, rebuilding for the game parameters.
    /// </summary>
    public void BackToGameParams()
    {
        Show(false);
        SetState(MenuState.GameParams);
        Show(true);
    }

    public void ShowBuyFullVersion()
    {
        MainMenuController.Instance.ShowBuyFullVersionDialog();
    }

    /// <summary>
    /// Writes the localized key into the first Text under the button; if there is none, it logs an
    /// error and leaves the button unchanged.
    /// </summary>
    void ChangeButtonText(Button button, string textKey)
    {
        var text = button.GetComponentInChildren<Text>();
        if (text == null)
        {
            Debug.LogError("Failed to find text of button");
            return;
        }
        text.text = LocalizationManager.Get(textKey);
    }

    /// <summary>
    /// Expects at least four entries in ColumnHeaders, one per column.
    /// </summary>
    void SetColumnHeaders(MenuState state)
    {
        switch (state)
        {
            case MenuState.Bonus:
                ColumnHeaders[0].text = LocalizationManager.Get("ui_how_we_got_here");
                ColumnHeaders[1].text = LocalizationManager.Get("ui_how_much_generous_gods");
                ColumnHeaders[2].text = LocalizationManager.Get("ui_what_choice_here");
                ColumnHeaders[3].text = LocalizationManager.Get("ui_who_god_in_Memphis");
                break;
            case MenuState.GameParams:
                ColumnHeaders[0].text = LocalizationManager.Get("game_parameters_header_game_mode");
                ColumnHeaders[1].text = LocalizationManager.Get("game_parameters_header_company_mode");
                ColumnHeaders[2].text = LocalizationManager.Get("game_parameters_header_management");
                ColumnHeaders[3].text = LocalizationManager.Get("game_parameters_header_gods_role");
                break;
        }
    }
}
