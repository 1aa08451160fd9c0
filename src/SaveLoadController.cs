/*
 * Drives the save/load panel and builds one view per save slot from the shared save map, reusing
 * existing child views before creating new ones from the prefab. ShowLoad and ShowSave set the
 * mode, rebuild the list, relabel the header and action button, and rebind the button's click
 * handler. Select and UpdateButtons keep the selection and button states in step. Saving writes
 * the current game's summary into the slot and closes the menus. Loading may first show a demo
 * purchase dialog or a version warning. The confirmation and wrong-version dialogs get fresh
 * listeners each time, so only the latest action runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveLoadController: UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Starts true, so the first Update rebuilds the list and the autosave/quicksave views once and
    /// then clears the flag.
    /// </summary>
    bool isDirty = true;
    /// <summary>
    /// Static and shared by all instances: Awake fills it only when it is still null, and
    /// UpdateSaves reloads it on every rebuild.
    /// </summary>
    public static List<Save> saveCollection;
    enum SaveLoadState
    {
        Save,
        Load
    }
    /// <summary>
    /// The mode decides which slots appear: in Load mode unused slots are skipped, while Save mode
    /// lists them all.
    /// </summary>
    SaveLoadController.SaveLoadState State;
    public UnityEngine.UI.Text HeaderLabel;
    public UnityEngine.Transform Container;
    public SaveLoadView SaveLoadPrefab;
    public SaveContext SelectedSave;
    public UnityEngine.UI.Button SaveLoadButton;
    public UnityEngine.UI.Text SaveLoadButtonLabel;
    public UnityEngine.UI.Button DeleteButton;
    /// <summary>
    /// Set during UpdateSaves to whichever view is bound to the autosave filename, and to the
    /// quicksave filename for the next field.
    /// </summary>
    SaveLoadView autosaveView;
    SaveLoadView quickSaveView;
    public UnityEngine.GameObject ConfirmationDialog;
    public UnityEngine.UI.Text ConfirmationMessage;
    public UnityEngine.UI.Button YesButton;
    public UnityEngine.GameObject WrongVersionDialog;
    public UnityEngine.UI.Text WrongVersionMessage;
    public UnityEngine.UI.Button ConfirmWrongVersionButton;
    public UnityEngine.UI.ScrollRect ScrollRect;
    public static SaveLoadController Instance;
    void Awake()
    {
        SaveLoadController.Instance = this;
        if (SaveLoadController.saveCollection == null)
            SaveLoadController.saveCollection = GameStateController.GetSaveMap();
    }
    void UpdateSpecialSaves()
    {
        // Both special views are hidden in Save mode and in Load mode when their slot is unused,
        // so they can only be picked to load an existing save.
        if (autosaveView != null)
        {
            autosaveView.MarkDirty();
            autosaveView.gameObject.SetActive(State == SaveLoadController.SaveLoadState.Load && autosaveView.GetContext().IsUsed);
        }
        if (quickSaveView != null)
        {
            quickSaveView.MarkDirty();
            quickSaveView.gameObject.SetActive(State == SaveLoadController.SaveLoadState.Load && quickSaveView.GetContext().IsUsed);
        }
    }
    public void ShowLoad()
    {
        // The previous selection is notified before it is dropped, so its subscribers learn it is
        // no longer selected.
        if (SelectedSave != null)
            SelectedSave.NotifySubscribers();
        SelectedSave = null;
        if (SaveLoadView.ShownTooltip != null)
            SaveLoadView.ShownTooltip.HideImmediately();
        State = SaveLoadController.SaveLoadState.Load;
        UpdateSaves();
        HeaderLabel.text = LocalizationManager.Get("ui_load");
        UpdateSpecialSaves();
        SaveLoadButtonLabel.text = LocalizationManager.Get("ui_load_button");
        SaveLoadButton.onClick.RemoveAllListeners();
        // The lambda reads SelectedSave when clicked, not when registered, so it loads whatever is
        // selected at that moment.
        SaveLoadButton.onClick.AddListener(() => CheckSaveVersion(this.SelectedSave));

        gameObject.SetActive(true);
        UpdateButtons();
    }
    /// <summary>
    /// Rebinds views in sorted save order, reusing children by position, then destroys leftovers.
    /// With five existing views and three shown saves, views 0 to 2 are rebound and views 3 and 4
    /// are destroyed.
    /// </summary>
    void UpdateSaves(Save toIgnore = null)
    {
        SaveLoadController.saveCollection = GameStateController.GetSaveMap();
        // Passing true includes inactive views, so views hidden earlier are reused as well.
        SaveLoadView[] existingViews = Container.gameObject.GetComponentsInChildren<SaveLoadView>(true);
        int viewIndex = 0;
        SaveLoadController.saveCollection.Sort();
        using (List<Save>.Enumerator enumerator = SaveLoadController.saveCollection.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                Save save = enumerator.Current;
                // Matching is by filename; after a delete, the removed save is skipped this way.
                if (toIgnore == null || !(save.Filename == toIgnore.Filename))
                {
                    if (!(State == SaveLoadController.SaveLoadState.Load && !save.IsUsed))
                    {
                        SaveContext saveContext = new SaveContext(save);
                        SaveLoadView saveLoadView;
                        if (viewIndex < existingViews.Length)
                        {
                            saveLoadView = existingViews[viewIndex];
                            saveLoadView.gameObject.SetActive(true);
                            // The index is bumped before SetSiblingIndex, so the reused views get
                            // sibling positions 1, 2, 3 and so on.
                            viewIndex++;
                            saveLoadView.BindWith(saveContext);
                            saveLoadView.transform.SetSiblingIndex(viewIndex);
                        }
                        else
                        {
                            // New views are parented without a sibling index, so they land after
                            // the reused ones. They are also hooked to the scroll rect's value
                            // events.
                            saveLoadView = UnityEngine.Object.Instantiate<SaveLoadView>(SaveLoadPrefab);
                            saveLoadView.BindWith(saveContext);
                            ScrollRect.onValueChanged.AddListener(saveLoadView.OnScroll);
                            saveLoadView.transform.SetParent(Container);
                            saveLoadView.transform.localScale = UnityEngine.Vector3.one;
                        }
                        if (save.Filename == GameStateController.AUTOSAVE_FILENAME)
                            autosaveView = saveLoadView;
                        if (save.Filename == GameStateController.QUICKSAVE_FILENAME)
                            quickSaveView = saveLoadView;
                    }
                }
            }
        }
        if (viewIndex < existingViews.Length)
        {
            for (; viewIndex < existingViews.Length; viewIndex++)
                UnityEngine.Object.Destroy(existingViews[viewIndex].gameObject);
        }
        // Each rebuild scrolls the list back to its start.
        ScrollRect.horizontalNormalizedPosition = 0f;
    }
    public void ShowSave()
    {
        if (SelectedSave != null)
            SelectedSave.NotifySubscribers();
        SelectedSave = null;
        State = SaveLoadController.SaveLoadState.Save;
        UpdateSaves();
        UpdateSpecialSaves();
        HeaderLabel.text = LocalizationManager.Get("ui_save");
        SaveLoadButtonLabel.text = LocalizationManager.Get("ui_save_button");
        SaveLoadButton.onClick.RemoveAllListeners();
        SaveLoadButton.onClick.AddListener(delegate
            {
                // Overwriting a used slot goes through the confirmation dialog. An unused slot is
                // saved at once.
                if (this.SelectedSave.IsUsed)
                {
                    if (SaveLoadView.ShownTooltip != null)
                        SaveLoadView.ShownTooltip.HideImmediately();
                    this.ConfirmationDialog.SetActive(true);
                    this.ConfirmationMessage.text = LocalizationManager.Get("ui_want_to_rewrite");
                    // Old listeners are removed so a Yes click saves only once, to the slot chosen
                    // for this confirmation.
                    this.YesButton.onClick.RemoveAllListeners();
                    this.YesButton.onClick.AddListener(delegate
                        {
                            this.Save(this.SelectedSave);
                            this.ConfirmationDialog.SetActive(false);
                        });
                } else
                    this.Save(this.SelectedSave);
            });

        gameObject.SetActive(true);
        UpdateButtons();
    }

    public void Select(SaveContext save)
    {
        if (SelectedSave != null)
            SelectedSave.NotifySubscribers();
        SelectedSave = save;
        if (SelectedSave != null)
            SelectedSave.NotifySubscribers();
        UpdateButtons();
    }

    void UpdateButtons()
    {
        // Delete needs a used slot, while Save/Load only needs a selection.
        DeleteButton.interactable = SelectedSave != null && SelectedSave.IsUsed;
        SaveLoadButton.interactable = SelectedSave != null;
    }

    public void DeleteButtonClicked()
    {
        // With nothing selected, this only refreshes the buttons, which leaves them
        // non-interactable.
        if (SelectedSave == null)
        {
            UpdateButtons();
            return;
        }
        if (SaveLoadView.ShownTooltip != null)
            SaveLoadView.ShownTooltip.HideImmediately();
        ConfirmationMessage.text = LocalizationManager.Get("ui_want_to_delete");
        ConfirmationDialog.SetActive(true);
        YesButton.onClick.RemoveAllListeners();
        YesButton.onClick.AddListener(
            () =>
            {
                GameStateController.DeleteSave(SelectedSave);
                // This must run before SelectedSave is cleared, because it reads the selection's
                // save to skip it.
                this.UpdateSaves(SelectedSave.save);
                SelectedSave = null;
                this.UpdateButtons();
                UpdateSpecialSaves();
                this.ConfirmationDialog.SetActive(false);
            });
    }

    void Update()
    {
        if (!this.isDirty)
            return;
        this.UpdateSaves();
        this.UpdateSpecialSaves();
        this.isDirty = false;
    }

    void Save(SaveContext save)
    {
        var gameState = GameContext.Current;
        save.IsUsed = true;
        save.SaveDateTime = System.DateTime.Now;
        save.Name = gameState.Username;
        save.Population = gameState.Population;
        save.Turn = gameState.Turn;
        save.SocialIconID = gameState.SocialIcon;
        List<StartBonusContext> selectedBonuses = new List<StartBonusContext>(gameState.Bonuses.Values).FindAll(b => b.Selected);
        // This only logs a wrong count; the four icon fields below still read the first four
        // entries.
        if (selectedBonuses.Count != 4)
            Debug.Log("Wrong amount of selected bonuses!");
        save.FirstBonusIcon = selectedBonuses [0].IconID;
        save.SecondBonusIcon = selectedBonuses [1].IconID;
        save.ThirdBonusIcon = selectedBonuses [2].IconID;
        save.FourthBonusIcon = selectedBonuses [3].IconID;

        List<StartBonusContext> gameParams = new List<StartBonusContext >(gameState.GameParams.Values).FindAll(b => b.Selected);
        // Rule icons are copied only when exactly four parameters are selected. Otherwise the slot
        // keeps its previous rule icons.
        if (gameParams.Count == 4)
        {
            save.FirstRuleIcon = gameParams[0].IconID;
            save.SecondRuleIcon = gameParams[1].IconID;
            save.ThirdRuleIcon = gameParams[2].IconID;
            save.FourthRuleIcon = gameParams[3].IconID;
        }

        GameStateController.SaveGame(save);
        this.UpdateSaves();
        this.UpdateSpecialSaves();
        // After writing and refreshing, the panel hides itself and hides the game menu if one
        // exists.
        gameObject.SetActive(false);
        if (GameMenuController.Instance != null)
            GameMenuController.Instance.gameObject.SetActive(false);
    }

    void Load(SaveContext save)
    {
        GameStateController.LoadGame(save);
    }

    private void CheckSaveVersion(SaveContext selectedSave)
    {
        if (SaveLoadView.ShownTooltip != null)
            SaveLoadView.ShownTooltip.HideImmediately();
        // The demo turn limit comes from player prefs, with 52 as the default.
        var turnLimit = int.Parse(PlayerPrefs.GetString("demo_turn", "52"));
        if (selectedSave.Turn > turnLimit && GlobalConfig.Instance.Demo)
        {
            var mainMenuController = MainMenuController.Instance;
            // The purchase dialog goes through the main menu when it is active, otherwise through
            // the event dialog. If neither exists, control falls through to the version check.
            if (mainMenuController != null && mainMenuController.gameObject.activeInHierarchy)
            {
                MainMenuController.Instance.ShowBuyFullVersionDialog();
                return;
            }

            var eventDialog = EventDialogController.DialogController;
            if (eventDialog != null)
            {
                EventDialogController.DialogController.ShowBuyFullVersionDialog();
                return;
            }
        }

        // A save with no recorded version loads as if it matched.
        if (selectedSave.GameVersion == GlobalConfig.Instance.Version || selectedSave.GameVersion == null)
        {
            this.Load(selectedSave);
        }
        else
        {
            //Check the version rollback case
            string[] splitter = { "." };
            var saveVersions = selectedSave.GameVersion.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            var configVersions = GlobalConfig.Instance.RollbackVersion.Split(splitter, StringSplitOptions.RemoveEmptyEntries);

            // Declared outside the try, so a parse failure or too few version parts leaves it
            // false and shows the generic mismatch message. A save of 2.4.1 against a rollback
            // version of 2.3 is not a rollback either: majors are equal and 4 is not below 3.
            bool Rollback = false;
            try
            {
                var saveMajorVersion = Int32.Parse(saveVersions[0]);
                var configMajorVersion = Int32.Parse(configVersions[0]);

                var saveMinorVersion = Int32.Parse(saveVersions[1]);
                var configMinorVersion = Int32.Parse(configVersions[1]);

                // A save older than the rollback version is a rollback: 1.5 and 2.2 against 2.3 are.
                Rollback = saveMajorVersion < configMajorVersion || (saveMajorVersion == configMajorVersion && saveMinorVersion < configMinorVersion);
            }
            catch
            {
                Debug.LogError("Rollback version exception");
            }

            if (Rollback)
            {
                WrongVersionMessage.text = LocalizationManager.Get("ui_wrong_version_message_rollback", selectedSave.GameVersion);
            } else {
                WrongVersionMessage.text = LocalizationManager.Get("ui_wrong_version_message", selectedSave.GameVersion, GlobalConfig.Instance.Version);
            }


            WrongVersionDialog.SetActive(true);
            ConfirmWrongVersionButton.onClick.RemoveAllListeners();
            ConfirmWrongVersionButton.onClick.AddListener(() =>
            {
                WrongVersionDialog.SetActive(false);
                // For a rollback, confirming opens the rollback help page, with a localized page
                // for two languages, and does not load. Any other mismatch loads the save anyway
                // after confirmation.
                if (Rollback)
                {
                    var url = GlobalConfig.Instance.RollbackUrl;
                    if (LocalizationManager.CurrentLanguage == "zh_CN")
                    {
                        url = "https://support.example/hc/zh-cn/articles/360006627774-一步一步指示";
                    }
                    if (LocalizationManager.CurrentLanguage == "ru_ru")
                    {
                        url = "https://support.example/hc/ru/articles/360006627774-Пошаговая-инструкция";
                    }
                    Application.OpenURL(url);
                }
                else
                {
                    this.Load(selectedSave);
                }
            });
        }
    }
}
