/*
 * Drives the main menu scene. On start it activates the social SDK, picks the menu music and may
 * open one information dialog: the demo pitch, the low-memory warning, the purchase thanks or the
 * credits. Every dialog variant rewrites the same NotificationLayout header, message and button
 * group in place, addressing buttons by child index 0, 1 and 2 and hiding the ones it does not
 * use; HideNotification swaps the main Content back in. A new game goes through the bonus screen
 * and an optional tutorial question, then ShowLoader and a scene switch, and the loader stays
 * subscribed to loading progress until this object is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Utils;
using Facebook.Unity;

/// <summary>
/// Контроллер Main Menu.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    public StartLogoAnimation startLogoAnimation;
    public StartBonusController bonusController;
    public GameObject Content;
    public Text copyrightText;

    /// <summary>
    /// Контроллер диалогового окна Information.
    /// </summary>
    public Canvas NotificationCanvas;

    public TutorialModeController TutorialModeController;

    /// <summary>
    /// Текст диалогового окна Information.
    /// </summary>
    public InformationLayout NotificationLayout;

    public GameObject UnlockFullVersion;
    public GameObject MainMenuContent;
    public Button LoadButton;
    public Text ExtraButtonText;
    public GameObject NewGameContent;
    public GameObject ExtrasContent;
    /// <summary>
    /// Reads the shared LoaderController singleton on each access instead of storing a reference.
    /// </summary>
    public LoaderController loaderController
    {
        get
        {
            return LoaderController.Instance;
        }
    }

    /// <summary>
    /// Set in Awake and cleared in OnDisable, so readers get null while the menu is disabled.
    /// </summary>
    public static MainMenuController Instance = null;
	/// <summary>
	/// PlayerPrefs flag that limits the post-purchase thanks dialog to one showing; OnPurchase
	/// stores 1 under it.
	/// </summary>
	const string PurchaseThanksShownKey = "PurchaseThanksShown";

	const string DeviceNotSupportedKey = "DeviceNotSupportedShown";

    void Awake()
    {
        Instance = this;
        startLogoAnimation.gameObject.SetActive(true);
        copyrightText.text = LocalizationManager.Get("ui_copyright") + " " +
                             GlobalConfig.Instance.Version;
    }

	private void Start()
    {
        // If the SDK is not ready, app activation is deferred to the Init callback; otherwise it
        // happens at once.
        if (!FB.IsInitialized)
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }
        else
        {
            FB.ActivateApp();
        }

        if (MusicController.instance != null)
        {
            string musicName = GlobalConfig.Instance.StoryDlcEnabled ? "Menu_Theme_dlc" : "MainMenu";
            MusicController.instance.SwitchMusic(musicName);
        }
        // Both panels are switched on here and switched back off one frame later by HideLoader, so
        // they are active only for the first frame.
        NewGameContent.SetActive(true);
        ExtrasContent.SetActive(true);
        // In the full version, device RAM is compared with the configured minimum: for example,
        // 1800 against 2048 shows the not-supported dialog, while 4096 hides any dialog. Demo
        // builds show the demo pitch instead, whose buttons run the same RAM check when pressed.
        if (GlobalState.Instance.FullVersion)
        {
            if (SystemInfo.systemMemorySize < GlobalConfig.Instance.RequiredRam)
            {
                ShowNotification(true);
            }
            else
            {
                HideNotification();
            }
        }
        else
        {
            ShowDemoDescriptionAndroid();
        }

        if (string.IsNullOrEmpty(Global.LoaderHintTitle))
        {
            Global.CreateLoaderHint();
        }

        // The button is reached as the parent of its label. In the full version it is hidden, but
        // its text is still assigned below.
        if (GlobalState.Instance.FullVersion)
        {
            ExtraButtonText.transform.parent.gameObject.SetActive(false);
        }

        ExtraButtonText.text = GlobalState.Instance.FullVersion
            ? LocalizationManager.Get("ui_menu_button_additionals_text")
            : LocalizationManager.Get("ui_unlock_full_version_title");
        // ExternalControl is cleared here and again inside HideLoader after the one-frame wait.
        loaderController.ExternalControl = false;
        StartCoroutine(HideLoader());
        UpdateButtons();
    }

    IEnumerator HideLoader()
    {
        // Resumes on the next frame; only then is the loader reset to zero progress and hidden and
        // the two panels switched off.
        yield return null;
        loaderController.ExternalControl = false;
        loaderController.SetProgress(0);
        loaderController.gameObject.SetActive(false);
        NewGameContent.SetActive(false);
        ExtrasContent.SetActive(false);
    }

    /// <summary>
    /// Показывает диалоговое окно с информацией о проекте.
    /// </summary>
    public void ShowNotification(bool notSupported)
    {
        Content.SetActive(false);
        NotificationCanvas.gameObject.SetActive(true);
        // True selects the low-memory text. False shows the credits text with a single close
        // button and hides buttons 1 and 2.
        if (notSupported)
        {
            ShowNotSupportedAndroid();
        }
        else
        {
            NotificationLayout.Header.text = LocalizationManager.Get("ui_information_window_credits_title");
            NotificationLayout.Message.text = LocalizationManager.Get("ui_information_window_credits_text");

            var buttons = NotificationLayout.ButtonsGroup.transform;
            var buyButton = buttons.GetChild(0).GetComponent<Button>();
            buyButton.GetComponentInChildren<Text>(true).text = LocalizationManager.Get("ui_close_button");
            // Earlier listeners are removed first, so button 0 only closes the dialog, whatever
            // handler a previous variant attached.
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(HideNotification);

            buttons.GetChild(1).gameObject.SetActive(false);
            buttons.GetChild(2).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Button 0 leads to the store and button 1 closes the dialog. Both run a RAM check first, so
    /// on a low-memory device either one turns the dialog into the not-supported text.
    /// </summary>
    private void ShowDemoDescriptionAndroid()
    {
        Content.SetActive(false);
        NotificationCanvas.gameObject.SetActive(true);
        NotificationLayout.Header.text = LocalizationManager.Get("ui_greetings_demo_window_message_header");
        NotificationLayout.Message.text = LocalizationManager.Get("ui_greetings_demo_window_message_text");
        var buttons = NotificationLayout.ButtonsGroup.transform;
        
        var buyButton = buttons.GetChild(0);
        buyButton.GetComponentInChildren<Text>(true).text = LocalizationManager.Get("ui_unlock_full_version_button");
        buyButton.GetComponent<Button>().onClick.AddListener(CheckRamAndFullVersion);
        buyButton.gameObject.SetActive(true);

        var button1 = buttons.GetChild(1);
        button1.GetComponentInChildren<Text>(true).text = LocalizationManager.Get("ui_close_button");
        button1.GetComponent<Button>().onClick.AddListener(CheckRamAndClose);
        button1.gameObject.SetActive(true);

        buttons.GetChild(2).gameObject.SetActive(false);
    }

    /// <summary>
    /// When memory is below RequiredRam, the dialog is rewritten to the not-supported text instead
    /// of closing; otherwise the main content returns.
    /// </summary>
    private void CheckRamAndClose()
    {
        if (SystemInfo.systemMemorySize < GlobalConfig.Instance.RequiredRam)
        {
            ShowNotSupportedAndroid();
            return;
        }
        HideNotification();
    }

    /// <summary>
    /// Same check before purchase, so a device below the minimum never reaches OpenStore from this
    /// button.
    /// </summary>
    private void CheckRamAndFullVersion()
    {
        if (SystemInfo.systemMemorySize < GlobalConfig.Instance.RequiredRam)
        {
            ShowNotSupportedAndroid();
            return;
        }
        OpenStore();
    }

    /// <summary>
    /// Rewrites the dialog that is already open. It neither activates NotificationCanvas nor hides
    /// Content, so callers must have done that first, as ShowNotification and the demo dialog do.
    /// </summary>
    private void ShowNotSupportedAndroid()
    {
        NotificationLayout.Header.text = LocalizationManager.Get("ui_information_window_title");
        NotificationLayout.Message.text = LocalizationManager.Get("ui_not_supported_window_message", 2);
        var buttons = NotificationLayout.ButtonsGroup.transform;
        var continueButton = buttons.GetChild(0);
        continueButton.GetComponentInChildren<Text>(true).text = LocalizationManager.Get("ui_continue");
        var button = continueButton.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(HideNotification);
        continueButton.gameObject.SetActive(true);
        buttons.GetChild(1).gameObject.SetActive(false);
        buttons.GetChild(2).gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses all three buttons: refund help, a support request and continue.
    /// </summary>
    private void ShowNotSupportedIos()
    {
        NotificationLayout.Header.text = LocalizationManager.Get("ui_not_supported_window_message_ios_title");
        NotificationLayout.Message.text = LocalizationManager.Get("ui_not_supported_window_message_ios");
        var buttons = NotificationLayout.ButtonsGroup.transform;

        var refundButton = buttons.GetChild(0);
        refundButton.GetComponentInChildren<Text>(true).text = LocalizationManager.Get("ui_not_supported_window_button_ios_refund");
        refundButton.GetComponent<Button>().onClick.AddListener(RefundIos);
        refundButton.gameObject.SetActive(true);

        var abuseButton = buttons.GetChild(1);
        abuseButton.GetComponentInChildren<Text>(true).text = LocalizationManager.Get("ui_not_supported_window_button_ios_abuse");
        abuseButton.GetComponent<Button>().onClick.AddListener(GoToTechSupport);
        abuseButton.gameObject.SetActive(true);

        var continueButton = buttons.GetChild(2);
        continueButton.GetComponentInChildren<Text>(true).text = LocalizationManager.Get("ui_continue");
        continueButton.GetComponent<Button>().onClick.AddListener(HideNotification);
        continueButton.gameObject.SetActive(true);
    }

    private void RefundIos()
    {
        string url = "https://support.apple.com/HT204084";
        // The language code is lowercased before matching, so "EN_US" and "en_us" pick the same
        // localized page; any unlisted language keeps the default page assigned above.
        switch (LocalizationManager.CurrentLanguage.ToLower())
        {
            case "en_us":
                url = "https://support.apple.com/en-us/HT204084";
                break;
            case "ru_ru":
                url = "https://support.apple.com/ru-ru/HT204084";
                break;
            case "zh_cn":
                url = "https://support.apple.com/zh-cn/HT204084";
                break;
            case "de_de":
                url = "https://support.apple.com/de-de/HT204084";
                break;
            case "fr_fr":
                url = "https://support.apple.com/fr-fr/HT204084";
                break;
            case "id_id":
                url = "https://support.apple.com/id-id/HT204084";
                break;
            case "it_it":
                url = "https://support.apple.com/it-it/HT204084";
                break;
            case "pt_br":
                url = "https://support.apple.com/pt-br/HT204084";
                break;
            case "tr_tr":
                url = "https://support.apple.com/tr-tr/HT204084";
                break;
            case "ms_my":
                url = "https://support.apple.com/en-my/HT204084";
                break;            
        }
        Application.OpenURL(url);
    }

    private void GoToTechSupport()
    {
        string url = "https://helpdesk.example/hc/requests/new";
        // Here the language code is matched exactly as stored, with no lowercasing, so only those
        // exact strings change the page; all others keep the default request form.
        switch (LocalizationManager.CurrentLanguage)
        {
            case "ru_ru":
                url = "https://helpdesk.example/hc/ru/requests/new";
                break;
            case "zh_CN":
                url = "https://helpdesk.example/hc/zh-cn/requests/new";
                break;
        }
        Application.OpenURL(url);
    }

    /// <summary>
    /// Убирает информационное окно.
    /// </summary>
    public void HideNotification()
    {
        NotificationCanvas.gameObject.SetActive(false);
        Content.SetActive(true);
    }

    /// <summary>
    /// Начинает "Новую игру".
    /// </summary>
    public void StartNewGame()
    {
        // Async map loading is switched on only around InstantiateNewGame and is left false
        // afterwards.
        GameModelProvider.LoadMapsAsync = true;
        GameModelProvider.InstantiateNewGame();
        GameModelProvider.LoadMapsAsync = false;
        
        // Opens the bonus screen in its game-parameters state.
        bonusController.SetState(StartBonusController.MenuState.GameParams);
        bonusController.Show(true);
    }

    public void TutorialAnswer(bool showTutorial)
    {
        TutorialModeController.gameObject.SetActive(false);
        // The answer is written to the current game model before GoToGame switches scenes.
        GameModelProvider.GetGameModel().IsTutorialOn = showTutorial;
        GoToGame();
    }

    /// <summary>
    /// Goes back from the tutorial dialog to the bonus screen in its game-parameters state.
    /// </summary>
    public void TutorialRestart()
    {
        TutorialModeController.gameObject.SetActive(false);
        bonusController.SetState(StartBonusController.MenuState.GameParams);
        bonusController.Show(true);
    }

    public void ShowTutorialQuestion()
    {
        // The tutorial defaults to on for players who have not passed it; players who have passed
        // it go straight to the game.
        GameModelProvider.GetGameModel().IsTutorialOn = !GlobalState.Instance.TutorialPassed;

        if (GlobalState.Instance.TutorialPassed)
        {
            GoToGame();
            return;
        }

        // Both starting bonuses must be selected to skip the hard-mode dialog. For example,
        // resettlement selected but land paradise not gives false || true, so the dialog opens.
        var bonuses = GameModelProvider.GetGameModel().Bonuses;
        var isResettlementOrganisedSelected =
            bonuses.Find(x => x.ID == "start_resettlement_organized").Selected;
        var isLandParadiseSelected =
            bonuses.Find(x => x.ID == "start_land_paradise").Selected;

        if (!isResettlementOrganisedSelected || !isLandParadiseSelected)
        {
            TutorialModeController.gameObject.SetActive(true);
            TutorialModeController.ShowHardModeDialog();
            return;
        }

        GoToGame();
    }

    /// <summary>
    ///     Загружает игровые параметры и переходит к игре Endless 'а.
    /// </summary>
    public void GoToGame()
    {
        // The loader is shown and subscribed before the scene switch, so it is in place when
        // progress starts.
        ShowLoader();
        MainController.LoadMapAsync = true;
        MainController.SwitchScene("Game Scene");
    }

    /// <summary>
    /// Unlike GoToGame, the save is handed to GameStateController first, and the loader appears
    /// afterwards.
    /// </summary>
    public void LoadGame(SaveContext save)
    {
        GameStateController.LoadGame(save);
        ShowLoader();
    }

    private void ShowLoader()
    {
        Content.SetActive(false);
        loaderController.gameObject.SetActive(true);
        // OnDestroy removes this subscription.
        MainController.AddLoadingListener(loaderController.OnLoadProgress);
        ScreenCapture.Active = true;
    }

    void OnDisable()
    {
        Instance = null;
    }

    void OnDestroy()
    {
        // GetInstanceSafe keeps teardown from depending on the loader still existing; a null
        // result skips the unsubscribe.
        var controllerInstance = LoaderController.GetInstanceSafe();
        if (controllerInstance != null)
        {
            MainController.RemoveLoadingListener(controllerInstance.OnLoadProgress);
        }
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void UpdateButtons()
    {
        // Enabled only when a save can be loaded and saving and loading are not locked.
        LoadButton.interactable = GameStateController.CanWeLoad() && !GameStateController.SaveLoadLocked;
    }

    public void ShowBuyFullVersionDialog()
    {
        // Demo builds open the unlock panel; otherwise the extras panel replaces the main menu
        // content.
        if (GlobalConfig.Instance.Demo)
        {
            UnlockFullVersion.SetActive(true);
        }
        else
        {
            MainMenuContent.SetActive(false);
            ExtrasContent.SetActive(true);
        }
    }

    public void OpenStore()
    {
        Purchaser Purchaser = Purchaser.Instance;

        // With no Purchaser instance the call does nothing and shows the player no message.
        if (Purchaser != null)
            Purchaser.BuyNonConsumable();
    }
    /// <summary>
    /// Switches the menu to its full-version look: the extras label text is updated, its button is
    /// hidden and the unlock panel is closed.
    /// </summary>
    public void OnPurchase()
    {
        GameController.OnGamePurchase();
        ExtraButtonText.text = LocalizationManager.Get("ui_menu_button_additionals_text");
        ExtraButtonText.transform.parent.gameObject.SetActive(false);
        bonusController.SetState(StartBonusController.MenuState.GameParams);
        UnlockFullVersion.SetActive(false);
        // The thanks dialog shows once: a missing key or a stored 0 opens the credits dialog and
        // stores 1, and Save writes the flag to storage at once.
        if (!PlayerPrefs.HasKey(PurchaseThanksShownKey) || PlayerPrefs.GetInt(PurchaseThanksShownKey, 0) == 0)
        {
            ShowNotification(false);
            PlayerPrefs.SetInt(PurchaseThanksShownKey, 1);
            PlayerPrefs.Save();
        }
    }
}
