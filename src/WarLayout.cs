/*
 * Drives the war dialog through three stages. Preparation fills in both sides, the forecast, the
 * feature icons and one button per action. StartBattle runs a coroutine that asks CombatController
 * for a round every stepTime seconds and shows the changing strengths. ShowResult or
 * ShowResultWithoutPreparation then shows the losses and the closing actions. The start strengths
 * are set only in Preparation and are the base for the losses in ShowResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WarLayout : InformationLayout
{
    public GameObject ButtonPrefab;
    public GameObject BattleActionButtonPrefab;
    public Image PlayerIcon;
    public Image EnemyIcon;
    public Image PlayerCalsatro;
    public Image EnemyCalsatro;
    public Image ForegroundCalsatro;
    public Text PlayerName;
    public Text EnemyName;
    public Text PlayerStrenght;
    public Text EnemyStrenght;
    public Slider ChanceMeter;
    public Text ChanceLabel;
    public Text YearLabel;
    public Transform FeaturesLayout;

    public CombatFeatureView FeatureViewPrefab;
    public TooltipView FeatureTooltip;

    public string finishCallback;
    /// <summary>
    /// Current strengths are updated each round; ShowResult subtracts them from the start values
    /// recorded in Preparation to get losses.
    /// </summary>
    public float playerStrength;
    public float  startPlayerStrength;
    public float enemyStrength;
    public float startEnemyStrength;

    /// <summary>
    /// Seconds between rounds, taken from CombatArgs.CombatRoundTime and counted in unscaled time,
    /// so rounds run regardless of Time.timeScale.
    /// </summary>
    public float stepTime;

    /// <summary>
    /// Feature views taken from PrefabFabrica; Preparation releases them back before taking new
    /// ones.
    /// </summary>
    private readonly List<CombatFeatureView> _featureViews = new List<CombatFeatureView>();

    private Coroutine _combatExecution;
    private Button _retreatButton;
    private Button _attackButton;
    private Button _defendButton;

    /// <summary>
    /// Tooltip wrappers of the three battle buttons; the round loop sets attack and defend
    /// interactivity through them.
    /// </summary>
    private ButtonWithTooltip _retreatButtonWT;
    private ButtonWithTooltip _attackButtonWT;
    private ButtonWithTooltip _defendButtonWT;


    /// <summary>
    /// Each pass waits stepTime, pulls the next round from CombatController and copies both armies
    /// into the strength fields. Unless the combat has ended, it then updates the message, the
    /// button states and the balance. For example, with stepTime 0.1 at 60 fps the inner loop
    /// yields about six frames per round.
    /// </summary>
    protected IEnumerator ExecuteCombatRound()
    {
        var buttonsBlocked = false;
        var elapsedTime = 0f;
        while (true)
        {
            while (elapsedTime < this.stepTime)
            {
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }
            // Reset to zero rather than reduced by stepTime, so leftover time is dropped and each
            // round waits at least a full step.
            elapsedTime = 0f;
            var args = CombatController.Instance.UpdateCombatRound();

            playerStrength = args.PlayerArmy;
            enemyStrength = args.SocietyArmy;

            // The winner is the side with the larger army in the last round; equal armies count as
            // a player loss.
            if (CombatController.Instance.IsCombatEnded)
            {
                this.StopCoroutine(this._combatExecution);
                var playerWins = args.PlayerArmy > args.SocietyArmy;
                CombatController.Instance.End(playerWins);
                break;
            }

            this.Message.text = args.Description;

            // buttonsBlocked latches: once a round blocks all actions, BlockButtons runs only
            // once, and later rounds no longer change attack and defend.
            if (args.BlockAllActions && !buttonsBlocked)
            {
                buttonsBlocked = true;
                BlockButtons(true, args.BlockedReasonText);
            }

            // Otherwise attack and defend follow each round's own block flags, so they can turn on
            // and off between rounds.
            if (!buttonsBlocked)
            {
                _attackButtonWT.Interactable  = !args.AttackBlocked;
                _defendButtonWT.Interactable  = !args.DefendBlocked;
            }

            UpdateBalance();
            yield return null;
        }
    }

    /// <summary>
    /// Switches the prepared dialog into the running battle. It shows both side pictures, hides the
    /// features, starts the round loop and replaces the buttons with attack, defend and retreat.
    /// Actions must hold at least three entries in that order, since indexes 0 to 2 are read
    /// directly.
    /// </summary>
    public void StartBattle(CombatArgs args)
    {
        SoundController.Instance.PlayBattleSounds(args.PlayerArmy);

        Header.text = args.Title;

        this.PlayerCalsatro.sprite = CalsatroProvider.GetIcon(args.PlayerFrescoId);
        this.EnemyCalsatro.sprite = CalsatroProvider.GetIcon(args.SocietyFrescoId);

        this.PlayerCalsatro.gameObject.SetActive(true);
        this.EnemyCalsatro.gameObject.SetActive(true);
        this.ForegroundCalsatro.gameObject.SetActive(false);

        Message.text = args.Description;

        this.FeaturesLayout.parent.gameObject.SetActive(false);

        this.stepTime = args.CombatRoundTime;
        this._combatExecution = StartCoroutine(ExecuteCombatRound());


        this.ButtonsGroup.DeleteAllChildren();

        CombatAction attackAction = args.Actions[0];
        // blockAfterClick is true for the battle buttons, so a press makes the button
        // non-interactable; the round loop may turn attack and defend back on in a later round.
        this._attackButton = CreateButton(BattleActionButtonPrefab, LocalizationManager.Get(attackAction.Text), attackAction.Description,
        () =>
        {
            attackAction.Effect();
        }, attackAction.Interactable, true);
        this._attackButtonWT = this._attackButton.GetComponent<ButtonWithTooltip>();

        CombatAction defendAction = args.Actions[1];
        this._defendButton = CreateButton(BattleActionButtonPrefab, LocalizationManager.Get(defendAction.Text), defendAction.Description,
        () =>
        {
            defendAction.Effect();
        }, defendAction.Interactable, true);
        this._defendButtonWT = this._defendButton.GetComponent<ButtonWithTooltip>();

        CombatAction retreatAction = args.Actions[2];
        this._retreatButton = CreateButton(BattleActionButtonPrefab, LocalizationManager.Get(retreatAction.Text), retreatAction.Description,
        () =>
        {
            // Retreat stops the round loop before running its effect, so no further round is
            // fetched afterwards; the red-cross close below does the same.
            if (this._combatExecution != null)
            {
                StopCoroutine(this._combatExecution);
            }

            MusicController.instance.SwitchMusic("game");

            retreatAction.Effect();
        }, retreatAction.Interactable, true);
        this._retreatButtonWT = this._retreatButton.GetComponent<ButtonWithTooltip>();

        EventDialogController.ModifyRedCrossCloseButton(true,
        () =>
        {
            if (this._combatExecution != null)
            {
                StopCoroutine(this._combatExecution);
            }

            MusicController.instance.SwitchMusic("game");

            retreatAction.Effect();
        });
    }

    /// <summary>
    /// Fills the dialog for a combat that has not started: pictures, forecast message, names,
    /// icons, strengths, feature icons and one plain button per action. It also records the start
    /// strengths that later losses are measured against.
    /// </summary>
    public void Preparation(SocietyContext society, CombatArgs args)
    {
        this.Calsatro.sprite = CalsatroProvider.GetIcon(args.FrescoId);
        this.PlayerCalsatro.sprite = CalsatroProvider.GetIcon(args.PlayerFrescoId);
        this.EnemyCalsatro.sprite = CalsatroProvider.GetIcon(args.SocietyFrescoId);
        if (!string.IsNullOrEmpty(args.ForegroundFrescoId))
        {
            this.ForegroundCalsatro.sprite = CalsatroProvider.GetIcon(args.ForegroundFrescoId);
            this.ForegroundCalsatro.gameObject.SetActive(true);

            this.PlayerCalsatro.gameObject.SetActive(false);
            this.EnemyCalsatro.gameObject.SetActive(false);
        }
        else
        {
            this.PlayerCalsatro.gameObject.SetActive(true);
            this.EnemyCalsatro.gameObject.SetActive(true);

            this.ForegroundCalsatro.gameObject.SetActive(false);
        }

        Header.text = args.Title;

        YearLabel.gameObject.SetActive(false);

        var builder = new StringBuilder();
        builder.AppendLine(args.Description);
        builder.Append(LocalizationManager.Get("ui_battle_forecast_template", LocalizationManager.Get("ui_battle_forecast"), args.Result));
        Message.text = builder.ToString();
        PlayerIcon.sprite = IconProvider.GetIcon(args.PlayerIconId);
        EnemyIcon.sprite = IconProvider.GetIcon(args.SocietyIconId);
        PlayerName.text = args.PlayerName;
        EnemyName.text = args.SocietyName;
        playerStrength = startPlayerStrength = args.PlayerArmy;
        enemyStrength = startEnemyStrength  = args.SocietyArmy;

        UpdateBalance();
        FeatureTooltip.HideImmediately();

        FeaturesLayout.parent.gameObject.SetActive(false);
        // Old feature views are returned to PrefabFabrica detached and inactive; null entries are
        // skipped.
        foreach (var view in this._featureViews)
        {
            if (view == null)
            {
                continue;
            }
            view.gameObject.SetActive(false);
            view.transform.SetParent(null);
            PrefabFabrica.Release(view, FeatureViewPrefab.gameObject);
        }
        this._featureViews.Clear();
        for (int i = 0; i < args.Features.Length; i++)
        {
            // Declared inside the loop, so each tooltip lambda captures its own feature.
            var feature = args.Features[i];
            var featureView = PrefabFabrica.Get<CombatFeatureView>(this.FeatureViewPrefab.gameObject);

            featureView.IconId = feature.IconId;
            featureView.BackgroundId = feature.BackgroundId;
            featureView.transform.SetParent(this.FeaturesLayout);
            featureView.transform.localScale = Vector3.one;

            featureView.OnPointerEnter = () =>
            {
                FeatureTooltip.text = feature.Description;
                FeatureTooltip.Show();
            };
            featureView.OnPointerExit = () =>
            {
                FeatureTooltip.Hide();
            };

            this._featureViews.Add(featureView);
        }
        FeaturesLayout.parent.gameObject.SetActive(args.Features.Length > 0);

        ButtonsGroup.DeleteAllChildren();

        foreach (var action in args.Actions)
        {
            CreateButton(LocalizationManager.Get(action.Text), action.Description,
            () =>
            {
                action.Effect();
            }, action.Interactable);
        }


        // When the player was attacked, an extra close button is added and its click is rewired to
        // CollapseDialog. That saves the combat, runs the DelayedBattle event and hides the
        // dialog.
        if (args.PlayerAttacked)
        {
            EventDialogController.AddCloseButton(() => CollapseDialog());
            // Relies on AddCloseButton having appended its button as the last child of
            // ButtonsGroup.
            var closeButton = this.ButtonsGroup.transform.GetChild(this.ButtonsGroup.transform.childCount - 1);
            var unityClose = closeButton.GetComponent<Button>();
            // Replaces the button's runtime click listeners with CollapseDialog.
            unityClose.onClick.RemoveAllListeners();
            unityClose.onClick.AddListener(() => CollapseDialog());
        }
    }

    private void CollapseDialog()
    {
        MusicController.instance.SwitchMusicToCurrentMap();
        SoundController.Instance.StopBattle();
        CombatController.Instance.SaveCombat();
        GameContext.Current.RunEvent("DelayedBattle");
        this.Hide();
    }

    public void ShowResultWithoutPreparation(CombatArgs args, Action onClose)
    {
        PlayerIcon.sprite = IconProvider.GetIcon(args.PlayerIconId);
        EnemyIcon.sprite = IconProvider.GetIcon(args.SocietyIconId);
        PlayerName.text = args.PlayerName;
        EnemyName.text = args.SocietyName;
        this.Calsatro.sprite = CalsatroProvider.GetIcon(args.FrescoId);

        // Both current strengths are zeroed, so in ShowResult each side's loss equals its stored
        // start strength.
        this.playerStrength = enemyStrength = 0;

        this.ShowResult(args, onClose);
    }

    public void ShowResult(CombatArgs args, Action onClose)
    {
        MusicController.instance.SwitchMusicToCurrentMap();
        SoundController.Instance.StopBattle();

        Header.text = args.Title;

        YearLabel.gameObject.SetActive(false);
        this.FeaturesLayout.parent.gameObject.SetActive(false);
        ForegroundCalsatro.sprite = CalsatroProvider.GetIcon(args.ForegroundFrescoId);
        this.ForegroundCalsatro.gameObject.SetActive(true);

        this.PlayerCalsatro.gameObject.SetActive(false);
        this.EnemyCalsatro.gameObject.SetActive(false);
        Message.text =  args.Description;

        // Negative strengths are clamped to 0, so losses never exceed the start values.
        playerStrength = Mathf.Max(playerStrength, 0);
        enemyStrength = Mathf.Max(enemyStrength, 0);

        float playerLosts = startPlayerStrength - playerStrength;
        // Player losses under 1 count as none; enemy losses have no such floor.
        if (playerLosts < 1)
        {
            playerLosts = 0;
        }
        float enemyLosts = startEnemyStrength - enemyStrength;
        PlayerStrenght.text = Mathf.RoundToInt(playerLosts).ToString();
        EnemyStrenght.text = Mathf.RoundToInt(enemyLosts).ToString();

        // Here the meter shows the player's share of all losses, not a win chance. For example, a
        // player loss of 20 and an enemy loss of 60 give 20/80 = 0.25, and no losses at all give
        // 0.
        float chance = Mathf.Approximately(playerLosts + enemyLosts, 0) ? 0 : playerLosts / (playerLosts + enemyLosts);
        ChanceMeter.value = chance;
        ChanceLabel.text = LocalizationManager.Get("ui_battle_losts");

        ButtonsGroup.DeleteAllChildren();

        // Every action button runs its effect, then onClose, then hides the dialog; with no
        // actions, a single close button does the last two.
        foreach (var action in args.Actions)
        {
            CreateButton(LocalizationManager.Get(action.Text), action.Description,
                         () =>
                         {
                             action.Effect();
                             onClose();

                             this.Hide();
                         });
        }
        if (args.Actions.Length == 0)
        {
            AddCloseButton(onClose);
        }

        EventDialogController.ModifyRedCrossCloseButton(false, () => { });
    }

    private void AddCloseButton(Action onClose)
    {
        CreateButton(LocalizationManager.Get("ui_close_button"), LocalizationManager.Get("ui_close_button_tooltip"),
                         () =>
                         {
                             onClose();
                             this.Hide();
                         });
    }

    /// <summary>
    /// Shows the strengths rounded and floored at 1, so a side near zero still reads 1. The chance
    /// is the player's share of total strength: 30 against 10 gives 0.75 and "75%". If both are at
    /// most 0.001, the chance is 0 instead of a division by zero.
    /// </summary>
    private void UpdateBalance()
    {
        PlayerStrenght.text = Mathf.Max(Mathf.RoundToInt(playerStrength), 1).ToString();
        EnemyStrenght.text = Mathf.Max(Mathf.RoundToInt(enemyStrength), 1).ToString();

        float chance = 0;
        if (playerStrength > 0.001f || enemyStrength > 0.001f)
        {
            chance = playerStrength / (playerStrength + enemyStrength);
        }
        ChanceMeter.value = chance;
        ChanceLabel.text = (Mathf.RoundToInt(chance * 100)).ToString() + "%";
    }

    public void Hide()
    {
        MusicController.instance.SwitchMusicToCurrentMap();
        SoundController.Instance.StopBattle();
        EventDialogController.HideDialog();
    }

    private Button CreateButton(string text, string tooltip, UnityAction callback, bool interactable = true, bool blockAfterClick = false)
    {
        return CreateButton(ButtonPrefab, text, tooltip, callback, interactable, blockAfterClick);
    }

    /// <summary>
    /// Builds a button under ButtonsGroup. Callers pass already localized captions, and the child
    /// LocalizeText is disabled before the caption is written.
    /// </summary>
    private Button CreateButton(GameObject buttonPrefab, string text, string tooltip, UnityAction callback, bool interactable = true, bool blockAfterClick = false)
    {
        var go = Instantiate(buttonPrefab);
        go.transform.SetParent(ButtonsGroup.transform);
        go.transform.localScale = Vector3.one;

        var locolizationText = go.GetComponentInChildren<LocalizeText>();
        locolizationText.enabled = false;

        go.GetComponentInChildren<Text>().text = text;

        var buttonWithTooltip = go.GetComponent<ButtonWithTooltip>();
        buttonWithTooltip.UseSpecialTooltipLogic = true;
        buttonWithTooltip.IsDialogButton = true;

        var tooltipView = go.GetComponentInChildren<TooltipView>(true);
        tooltipView.text = tooltip;
        var btn = go.GetComponent<Button>();
        btn.interactable = interactable;
        btn.onClick.AddListener(callback);
        // Listeners run in the order added, so the blocking listener fires after the button's own
        // callback.
        if (blockAfterClick)
        {
            btn.onClick.AddListener(() => BlockAfterClick(buttonWithTooltip));
        }

        btn.enabled = false;

        return btn;
    }

    /// <summary>
    /// Sets every button except retreat to the block state and appends additionalText to its
    /// tooltip, so retreat stays usable when all actions are blocked. The text is appended rather
    /// than replaced; the round loop calls this only once per run.
    /// </summary>
    private void BlockButtons(bool block, string additionalText = "")
    {
        foreach (Transform buttonTransform in ButtonsGroup.transform)
        {
            var button = buttonTransform.GetComponent<Button>();
            if (button == this._retreatButton)
            {
                continue;
            }

            var buttonWithTooltip = buttonTransform.GetComponent<ButtonWithTooltip>();
            buttonWithTooltip.Interactable = !block;

            var tooltipView = buttonTransform.GetComponentInChildren<TooltipView>(true);
            tooltipView.text += additionalText;
        }
    }

    private void BlockAfterClick(ButtonWithTooltip button)
    {
        button.Interactable = false;
    }
}
