/*
 * Drives the settings screen, which has a general page (sounds, music, autosave, camera
 * sensitivity, tutorial) and a graphics page, plus the Google Play Games sign-in button. Start
 * wires each slider and toggle to a handler and then pushes the stored values from GlobalState
 * into them. Each handler writes the new value back to GlobalState and, for graphics options,
 * applies it through Unity's QualitySettings or Screen APIs. Show resets the page to general mode,
 * refreshes the labels and reveals the canvas a moment later. OnQualityChanged applies a whole
 * preset and then moves the detail dropdowns to match it.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
	public Text SoundsLabel;
	public Slider SoundsSlider;
	public Text MusicLabel;
	public Slider MusicSlider;
	public Toggle Windowed;
	public Toggle UseOptimization;
	public Toggle TutorialEnabled;
	public Toggle VSync;
	public Dropdown Resolution;
	public Dropdown Quality;
	public Dropdown AntiAliasing;
    public Dropdown Anisotropic;
    public Dropdown TextureRes;
    public Dropdown Monitor;
    public Dropdown ShadowQualityList;
    public Dropdown ShadowResolutionList;
    public Text AutosaveLabel;
	public Slider AutosaveSlider;
    public Text AutosaveTooltip;

    public GameObject WindowedPanel;
	public GameObject ResolutionPanel;
	public GameObject QualityPanel;
    public GameObject AntiAliasingPanel;
    public GameObject AnisotropicPanel;
    public GameObject TextureResPanel;
    public GameObject DisplayPanel;
    public GameObject TutorialPanel;
    public GameObject ShadowQualityPanel;
    public GameObject ShadowResolutionPanel;
    public GameObject VSyncPanel;

    public Text CameraKeyboardSensitiveLabel;
    public Slider CameraKeyboardSensitiveSlider;
    public Text CameraMouseSensitiveLabel;
    public Slider CameraMouseSensitiveSlider;

    /// <summary>
    /// Dropdown index to MSAA sample count: index 2 means 4 samples. OnQualityChanged searches this
    /// table in reverse to pick the dropdown index.
    /// </summary>
    private int[] _aliasing = { 0, 2, 4, 8 };
	/// <summary>
	/// Dropdown index to anisotropic level; index 4 gives 16, the maximum passed to
	/// ApplyAnisotropic.
	/// </summary>
	private int[] _anisotropic = {0, 2, 4, 8, 16};
	private int[] _texRes = {0, 1, 2, 3};
	
	/// <summary>
	/// Offset added to the resolution dropdown index before it is clamped into Screen.resolutions.
	/// </summary>
	private int resolutionDelta = 0;

	public Text TitleLabel;
	public Text GraphicsLabel;

	private Canvas _canvas;
	/// <summary>
	/// Read only by SwitchMode, which flips it; true means the graphics page is showing.
	/// </summary>
	private bool _isGraphicsMode;

	private string[] _qualityNames;
	private string[] _shadowQualityNames;
	private string[] _shadowResolutionNames;

	public AudioClip ToggleSound;
	public ToggleSpriteState ToggleDefault;
	public ToggleSpriteState ToggleSelected;

	public PostProcessingProfile postProcessingProfile;

    public GameObject HorizontalCalsatroLayout;

    private void Start()
    {
        // Listeners are attached before the values are assigned. Setting a value then fires the
        // listener when it differs from the slider's current value, which refreshes the label and
        // writes the same value back to GlobalState.
        SoundsSlider.onValueChanged.AddListener(SoundsVolumeChanged);
        SoundsSlider.value = GlobalState.Instance.SoundsVolume;

		MusicSlider.onValueChanged.AddListener(MusicVolumeChanged);
		MusicSlider.value = GlobalState.Instance.MusicVolume;

		AutosaveSlider.onValueChanged.AddListener(AutosaveChanged);
		AutosaveSlider.value = (int) GlobalState.Instance.AutosaveFrequency;

		CameraKeyboardSensitiveSlider.onValueChanged.AddListener(CameraKeyboardSensitiveChanged);
		CameraKeyboardSensitiveSlider.value = GlobalState.Instance.CameraKeyboardSensitiveIndex;

		CameraMouseSensitiveSlider.onValueChanged.AddListener(CameraMouseSensitiveChanged);
		CameraMouseSensitiveSlider.value = GlobalState.Instance.CameraMouseSensitiveIndex;

		UseOptimization.onValueChanged.AddListener(OnOptimizationChanged);
		UseOptimization.isOn = GlobalState.Instance.UseGrapicOptimization;

        TutorialEnabled.spriteState = ToggleDefault.States;
		TutorialEnabled.onValueChanged.AddListener(OnTutorialEnabledChanged);
		// Checked means the tutorial will run, so the toggle is the inverse of TutorialPassed.
		// When TutorialPassed is false, this fires OnTutorialEnabledChanged(true); that case
		// requests no restart.
		TutorialEnabled.isOn = !GlobalState.Instance.TutorialPassed;

		AutosaveTooltip.text = LocalizationManager.Get("ui_settings_autosave_tooltip");

		// Every graphics option panel starts hidden, and the rest of this class never shows them
		// again.
		WindowedPanel.SetActive(false);
		ResolutionPanel.SetActive(false);
		QualityPanel.SetActive(false);
		AntiAliasingPanel.SetActive(false);
		AnisotropicPanel.SetActive(false);
        DisplayPanel.SetActive(false);
		TextureResPanel.SetActive(false);
		ShadowQualityPanel.SetActive(false);
		ShadowResolutionPanel.SetActive(false);
		VSyncPanel.SetActive(false);

		// This label shows the signed-in player's name, or the login prompt when nobody is signed
		// in. LoginToGPGs keeps it current afterwards.
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
			GraphicsLabel.text = GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
		}
        else
		{
			GraphicsLabel.text = LocalizationManager.Get("ui_login");
        }
	}

	/// <summary>
	/// A positive value turns filtering on and sets the global per-texture range from value up to
	/// 16; for example, 4 gives limits of 4 and 16. Zero or a negative value turns it off.
	/// </summary>
	public static void ApplyAnisotropic(int value)
	{
		if (value > 0)
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
			Texture.SetGlobalAnisotropicFilteringLimits(value, 16);
        }
		else
        {
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        }
    }

	private void OnShadowResolutionChanged(int value)
	{
		GlobalState.Instance.ShadowResolution = value;
		QualitySettings.shadowResolution = (ShadowResolution) value;
	}

	private void OnShadowQualityChanged(int value)
	{
		GlobalState.Instance.ShadowQuality = value;
		QualitySettings.shadows = (ShadowQuality) value;
	}

	private void OnTextureResChanged(int value)
	{
		GlobalState.Instance.TextureRes = value;
		// Each step of masterTextureLimit halves texture resolution, so 0 is full size and 3 is
		// one eighth. That is why TextureRes.value can mirror it directly.
		QualitySettings.masterTextureLimit = value;
	}

	private void OnAnisotropicChanged(int value)
	{
		// value is a dropdown index, not a level: index 3 stores and applies 8. An index past the
		// table's end throws.
		GlobalState.Instance.Anisotropic = _anisotropic[value];
		ApplyAnisotropic(_anisotropic[value]);
    }

    /// <summary>
    /// value is a dropdown index into _aliasing, so index 1 gives 2x MSAA. Any nonzero index also
    /// turns on the post-processing FXAA pass, and its preset follows the sample count.
    /// </summary>
    private void OnAntiAliasingChanged(int value)
	{
		GlobalState.Instance.AntiAliasing = _aliasing[value];
        QualitySettings.antiAliasing = _aliasing[value];

		postProcessingProfile.antialiasing.enabled = value > 0;
	    if (value > 0)
	    {
		    var antialiasingModelSettings = new AntialiasingModel.Settings
		    {
			    method = AntialiasingModel.Method.Fxaa
            };
            // The sample count picks the preset: 2 gives Performance, 4 gives Default and 8 gives
            // ExtremeQuality. Because value is above zero here, the count is never 0.
            switch (GlobalState.Instance.AntiAliasing) {
                case 0: antialiasingModelSettings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremePerformance; break;
                case 2: antialiasingModelSettings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.Performance; break;
                case 4: antialiasingModelSettings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.Default; break;
                case 8: antialiasingModelSettings.fxaaSettings.preset = AntialiasingModel.FxaaPreset.ExtremeQuality; break;
            }

            postProcessingProfile.antialiasing.settings = antialiasingModelSettings;
        }
    }

    /// <summary>
    /// Applies one of six presets (0 to 5) on top of Unity's own quality level. The steps raise
    /// vSync, texture size, shadows, anisotropy and anti-aliasing, as traced in each case. Any
    /// other value only changes the Unity level before the dropdowns are synced.
    /// </summary>
    private void OnQualityChanged(int value)
	{
		QualitySettings.SetQualityLevel(value);
		GlobalState.Instance.GraphicsQuality = value;
		switch (value)
		{
			case 0:
				QualitySettings.vSyncCount = 0;
                QualitySettings.antiAliasing = 0;
                QualitySettings.masterTextureLimit = 3;
				QualitySettings.shadows = ShadowQuality.Disable;
				QualitySettings.shadowResolution = ShadowResolution.Low;
				// The dropdown and ApplyAnisotropic are given matching index and level, so the
				// shown choice and the applied filtering agree.
				Anisotropic.value = 0;
				ApplyAnisotropic(_anisotropic[0]);
				OnAntiAliasingChanged(0);
					break;
            case 1:
				QualitySettings.vSyncCount = 0;
				QualitySettings.antiAliasing = 0;
				QualitySettings.masterTextureLimit = 2;
				QualitySettings.shadows = ShadowQuality.Disable;
                QualitySettings.shadowResolution = ShadowResolution.Low;
				Anisotropic.value = 0;
				ApplyAnisotropic(_anisotropic[0]);
                OnAntiAliasingChanged(0);
                break;
            case 2:
				QualitySettings.vSyncCount = 0;
				QualitySettings.antiAliasing = 0;
				QualitySettings.masterTextureLimit = 1;
				QualitySettings.shadows = ShadowQuality.Disable;
                QualitySettings.shadowResolution = ShadowResolution.Low;
				Anisotropic.value = 1;
				ApplyAnisotropic(_anisotropic[1]);
                OnAntiAliasingChanged(0);
                break;
            case 3:
				QualitySettings.vSyncCount = 0;
                // Levels 3 to 5 leave QualitySettings.antiAliasing to OnAntiAliasingChanged, which
                // sets 2, 4 or 8 samples for indexes 1, 2 and 3.
                QualitySettings.masterTextureLimit = 0;
				QualitySettings.shadows = ShadowQuality.HardOnly;
				QualitySettings.shadowResolution = ShadowResolution.Medium;
				Anisotropic.value = 2;
				ApplyAnisotropic(_anisotropic[2]);
				OnAntiAliasingChanged(1);
				break;
			case 4:
				QualitySettings.vSyncCount = 1;
				QualitySettings.masterTextureLimit = 0;
				QualitySettings.shadows = ShadowQuality.HardOnly;
				QualitySettings.shadowResolution = ShadowResolution.Medium;
				Anisotropic.value = 3;
				ApplyAnisotropic(_anisotropic[3]);
				OnAntiAliasingChanged(2);
				break;
			case 5:
				QualitySettings.vSyncCount = 1;
				QualitySettings.masterTextureLimit = 0;
				QualitySettings.shadows = ShadowQuality.All;
				QualitySettings.shadowResolution = ShadowResolution.High;
				Anisotropic.value = 4;
				ApplyAnisotropic(_anisotropic[4]);
                OnAntiAliasingChanged(3);
                break;
        }

		// From here on, the detail controls are made to match whatever the preset applied.
		VSync.isOn = QualitySettings.vSyncCount > 0;
        TextureRes.value = QualitySettings.masterTextureLimit;
        ShadowQualityList.value = (int)QualitySettings.shadows;
        ShadowResolutionList.value = (int)QualitySettings.shadowResolution;

        // This finds the dropdown index whose sample count equals the live setting. If no entry
        // matches, the AntiAliasing dropdown keeps its previous index.
        for (int i = 0; i < _aliasing.Length; i++)
        {
            if(_aliasing[i] == QualitySettings.antiAliasing)
            {
                AntiAliasing.value = i;
            }
        }

        Quality.RefreshShownValue();
		AntiAliasing.RefreshShownValue();
		Anisotropic.RefreshShownValue();
        TextureRes.RefreshShownValue();
        ShadowQualityList.RefreshShownValue();
        ShadowResolutionList.RefreshShownValue();
    }

    /// <summary>
    /// Dropdowns build their popup list at runtime as a child with its own Canvas, so this runs
    /// every frame. It catches any list just opened and moves it to the "Loader" sorting layer.
    /// </summary>
    void Update()
	{

    Canvas[] canvases;
		canvases = Resolution.gameObject.GetComponentsInChildren<Canvas>();
		foreach (Canvas canvas in canvases)
		{
			canvas.sortingLayerName = "Loader";
		}

		canvases = Quality.gameObject.GetComponentsInChildren<Canvas>();
		foreach (Canvas canvas in canvases)
		{
			canvas.sortingLayerName = "Loader";
		}

		canvases = AntiAliasing.gameObject.GetComponentsInChildren<Canvas>();
        foreach (Canvas canvas in canvases)
        {
            canvas.sortingLayerName = "Loader";
        }

		canvases = Anisotropic.gameObject.GetComponentsInChildren<Canvas>();
		foreach (Canvas canvas in canvases)
		{
			canvas.sortingLayerName = "Loader";
		}

		canvases = TextureRes.gameObject.GetComponentsInChildren<Canvas>();
		foreach (Canvas canvas in canvases)
		{
			canvas.sortingLayerName = "Loader";
		}

		canvases = ShadowQualityList.gameObject.GetComponentsInChildren<Canvas>();
		foreach (Canvas canvas in canvases)
		{
			canvas.sortingLayerName = "Loader";
		}

		canvases = ShadowResolutionList.gameObject.GetComponentsInChildren<Canvas>();
		foreach (Canvas canvas in canvases)
		{
			canvas.sortingLayerName = "Loader";
		}
	}

	public void SoundsVolumeChanged(float value)
	{
		GlobalState.Instance.SoundsVolume = value;
		// The 0–1 volume is shown as a percentage: 0.756 becomes 76.
		SoundsLabel.text = LocalizationManager.Get("ui_settings_sounds", Mathf.RoundToInt(value * 100));
	}

	public void MusicVolumeChanged(float value)
	{
		GlobalState.Instance.MusicVolume = value;
		MusicLabel.text = LocalizationManager.Get("ui_settings_music", Mathf.RoundToInt(value * 100));
	}

	private void AutosaveChanged(float value)
	{
		// The slider float is rounded to an AutosaveFreq value, e.g. 2.0 becomes 2. The label's
		// text comes from the key "ui_settings_autosave" with that number appended, so a key must
		// exist for every slider step.
		AutosaveFreq intValue = (AutosaveFreq)Mathf.RoundToInt(value);
		GlobalState.Instance.AutosaveFrequency = intValue;
		AutosaveLabel.text = LocalizationManager.Get("ui_settings_autosave", LocalizationManager.Get("ui_settings_autosave" + ((int) intValue)));
	}

	private void CameraKeyboardSensitiveChanged(float value)
	{
		// Only the rounded index is stored. The label shows the sensitivity value that GlobalState
		// derives from it, formatted to at most two decimals (1.5 shows as "1.5", 2 as "2").
		int intValue = Mathf.RoundToInt(value);
		GlobalState.Instance.CameraKeyboardSensitiveIndex = intValue;
		CameraKeyboardSensitiveLabel.text = LocalizationManager.Get("ui_settings_camera_keyboard_sensitive", GlobalState.Instance.CameraKeyboardSensitive.ToString("0.##"));
	}

	private void CameraMouseSensitiveChanged(float value)
	{
		int intValue = Mathf.RoundToInt(value);
		GlobalState.Instance.CameraMouseSensitiveIndex = intValue;
		CameraMouseSensitiveLabel.text = LocalizationManager.Get("ui_settings_camera_mouse_sensitive", GlobalState.Instance.CameraMouseSensitive.ToString("0.##"));
	}

    public void DisplayChanged(int value)
    {
        // Only the stored preference changes, and Save writes it out at once; no display switch
        // happens here.
        PlayerPrefs.SetInt("UnitySelectMonitor", value);
        PlayerPrefs.Save();
    }

	public void ResolutionChanged(int value)
	{
		// The index is clamped so that it stays inside Screen.resolutions. With 10 entries, a sum
		// of 12 picks entry 9.
		var index = Mathf.Clamp(resolutionDelta + value, 0, Screen.resolutions.Length - 1);

		// Checked Windowed means non-fullscreen. GameScaler is then given the same width and
		// height so game scaling follows the new size.
		Screen.SetResolution(Screen.resolutions[index].width, Screen.resolutions[index].height, !Windowed.isOn);
		GameScaler.UpdateGameScale(Screen.resolutions[index].width, Screen.resolutions[index].height);
	}

	private void VSyncChanged(bool value)
	{
        // Only on or off is offered, so the count is 1 or 0.
        QualitySettings.vSyncCount = value ? 1 : 0;
        GlobalState.Instance.VSyncCount = QualitySettings.vSyncCount;

        if (SoundController.Instance != null)
        {
            SoundController.Instance.PlayButton(ToggleSound);
        }
    }

    public void WindowedChanged(bool value)
	{
		Screen.fullScreen = !value;		
		
		if (SoundController.Instance != null)
		{
			SoundController.Instance.PlayButton(ToggleSound);
		}
	}

	private void OnOptimizationChanged(bool value)
	{
		GlobalState.Instance.UseGrapicOptimization = value;

		// This setting changes only after a restart. During a game, a single "restartRequired"
		// event is queued for GameEventController to handle.
		if (MainController.CurrentScene == "Game Scene")
		{
			GameEventController.Instance.AddEventToQueueSingle("restartRequired");
		}
	}

	private void OnTutorialEnabledChanged(bool value)
	{
		// value is the new "tutorial enabled" state. If it equals TutorialPassed, the choice
		// really differs from the stored state: for example, enabling the tutorial after it was
		// passed. Only then is a restart requested, and only while the game scene is active.
		if (GlobalState.Instance.TutorialPassed == value)
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game Scene")
			{
				GameEventController.Instance.AddEventToQueueSingle("RestartRequired");
			}
		}

		if (SoundController.Instance != null)
		{
			SoundController.Instance.PlayButton(ToggleSound);
		}

        // This is stored last because the check above compares against the old TutorialPassed.
        GlobalState.Instance.TutorialPassed = !value;
	}

	public void Show()
	{
        // SwitchMode flips this flag, so setting it to true makes Show always open on the general
        // page.
        _isGraphicsMode = true;
        SwitchMode();

        // The labels are set here as well, because assigning a slider an unchanged value fires no
        // listener.
        MusicSlider.value = GlobalState.Instance.MusicVolume;
        MusicLabel.text = LocalizationManager.Get("ui_settings_music", Mathf.RoundToInt(GlobalState.Instance.MusicVolume * 100));

		SoundsSlider.value = GlobalState.Instance.SoundsVolume;
		SoundsLabel.text = LocalizationManager.Get("ui_settings_sounds", Mathf.RoundToInt(GlobalState.Instance.SoundsVolume * 100));

		CameraKeyboardSensitiveLabel.text = LocalizationManager.Get("ui_settings_camera_keyboard_sensitive", GlobalState.Instance.CameraKeyboardSensitive.ToString("0.##"));
		CameraMouseSensitiveLabel.text = LocalizationManager.Get("ui_settings_camera_mouse_sensitive", GlobalState.Instance.CameraMouseSensitive.ToString("0.##"));

		AutosaveLabel.text = LocalizationManager.Get("ui_settings_autosave", LocalizationManager.Get("ui_settings_autosave" + ((int)GlobalState.Instance.AutosaveFrequency)));
		// Outside a running game there is no context, so the autosave tooltip stays hidden. In a
		// game it shows only while the "start_random_freewill" bonus is not selected.
		if (GameController.CurrentGameContext() != null)
			AutosaveTooltip.gameObject.SetActive(GameController.CurrentGameContext().Bonuses["start_random_freewill"].Selected == false);
		else
			AutosaveTooltip.gameObject.SetActive(false);

		if (_canvas == null)
		{
			_canvas = GetComponent<Canvas>();
		}

		// The canvas and layout stay hidden while the object activates. Invoke finds ShowCanvas by
		// its name, 0.1 s later, so renaming that method stops the canvas from ever appearing.
		_canvas.enabled = false;
        HorizontalCalsatroLayout.SetActive(false);
		gameObject.SetActive(true);
		Invoke("ShowCanvas", 0.1f);
	}

    public void ShowCanvas()
    {
        _canvas.enabled = true;
        HorizontalCalsatroLayout.SetActive(true);
    }

    public void SwitchMode()
    {
        // Graphics mode hides the sound, music, camera, autosave and tutorial controls; general
        // mode shows them.
        _isGraphicsMode = !_isGraphicsMode;
        CameraKeyboardSensitiveLabel.gameObject.SetActive(!_isGraphicsMode);
        CameraKeyboardSensitiveSlider.gameObject.SetActive(!_isGraphicsMode);
        CameraMouseSensitiveLabel.gameObject.SetActive(!_isGraphicsMode);
        CameraMouseSensitiveSlider.gameObject.SetActive(!_isGraphicsMode);
        SoundsLabel.gameObject.SetActive(!_isGraphicsMode);
        SoundsSlider.gameObject.SetActive(!_isGraphicsMode);
        MusicLabel.gameObject.SetActive(!_isGraphicsMode);
        MusicSlider.gameObject.SetActive(!_isGraphicsMode);
        AutosaveLabel.gameObject.SetActive(!_isGraphicsMode);
        AutosaveSlider.gameObject.SetActive(!_isGraphicsMode);
        TutorialPanel.SetActive(!_isGraphicsMode);


		if (_isGraphicsMode)
        {
			TitleLabel.text = LocalizationManager.Get("ui_graphics");
			// The Windowed toggle is re-read from Screen.fullScreen each time the graphics page
			// opens, because the window state can change elsewhere.
			Windowed.isOn = !Screen.fullScreen; 
		}
        else
		{
			TitleLabel.text = LocalizationManager.Get("ui_settings");
		}
	}

	/// <summary>
	/// Works as a toggle: a signed-in player is signed out. Otherwise the platform is set up with a
	/// default configuration and activated, then authentication is started with a callback.
	/// </summary>
	public void LoginToGPGs()
	{
		
		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			GraphicsLabel.text = LocalizationManager.Get("ui_login");
			return;
		}

		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();


		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

		GooglePlayGames.PlayGamesPlatform.Activate();

		GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) => {
			Debug.Log("Social platform auth: " + success);
			if (success)
			{
				GraphicsLabel.text = GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
				// After sign-in, the platform's achievements are loaded through Unity's Social API
				// and handed to SteamWrapper.SyncAchievementsToGPGS.
				Social.LoadAchievements(delegate (IAchievement[] loadedAchievements) {
					SteamWrapper.SyncAchievementsToGPGS(loadedAchievements);
				});
			}
			else
			{
				// A failed sign-in with a network connection opens the Play Games app's store
				// listing. With no connection, nothing happens.
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					Application.OpenURL("market://details?id=com.google.android.play.games");
				}
			}
		}, false);
	}

	public bool IsPlayServicesAvailable()
	{
		try
		{
			// These calls go to the Android Java API through JNI. Off Android, or when any call
			// fails, the exception is logged and false is returned.
			var googleApiAvailabilityClass = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
            var googleApiAvailabilityObject = googleApiAvailabilityClass.CallStatic<AndroidJavaObject>("getInstance");

            var unityActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var unityActivity = unityActivityClass.GetStatic<AndroidJavaObject>("currentActivity");

			int resultCode = googleApiAvailabilityObject.Call<int>("isGooglePlayServicesAvailable", unityActivity);

		    Debug.Log("!GPGS Check return " + resultCode);
            var available = resultCode == /*ConnectionResult.Success*/ 0;
			return available;
		}
		catch (System.Exception e)
		{
            Debug.LogError("GPGS availability check failed\n" + e);
            return false;
		}
	}    
}
