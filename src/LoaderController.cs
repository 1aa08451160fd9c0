/*
 * Drives a loading screen that persists across scenes. Loaders report progress through
 * OnLoadProgress into the static last_progress. Each frame, Update moves the slider toward that
 * value while also creeping it forward slowly, held at 99% until real progress reaches 1. From 0.9
 * progress it lets MainController activate the scene. At 100%, if MainController allows hiding, it
 * waits for the map view to load and then enables the button. Clicking the button resets and hides
 * the screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class LoaderController : MonoBehaviour
{
    /// <summary>
    /// A static copy of the slider value, updated wherever the slider is.
    /// </summary>
    public static float sliderValue;
    public Slider slider;
    public Text text;

    public Text HintTitle;
    public Text HintMessage;
    public Image HintFresco;
    public GameObject HorizontalCalsatroLayout;

    public ContentResizer ContentResizer;

    public bool ExternalControl;

    #region static fields

    private static bool _applicationExit = false;

    private static LoaderController _instance;
    public static float last_progress = 0;

    #endregion

    private Button _button;
    private float time = 0;
    bool _isPaused = false;

    float MaximumSpeed = 0.3f;
    /// <summary>
    /// The forward creep per second without new progress, at 0.005, adds about 1% every two
    /// seconds.
    /// </summary>
    float MinimalSpeed = .005f;


    #region static properties

    /// <summary>
    /// Returns the cached loader first, then null once _applicationExit is set. Otherwise it uses a
    /// loader found in the scene, or instantiates the "LoaderCanvas" prefab from Resources.
    /// </summary>
    public static LoaderController Instance {
        get {
            if (_instance != null)
            {
                return _instance;
            }
            if (_applicationExit)
            {
                return null;
            }
            _instance = FindObjectOfType(typeof(LoaderController)) as LoaderController;
            if (_instance != null)
            {
                return _instance;
            }
            LoaderController prefab = Resources.Load("LoaderCanvas", typeof(LoaderController)) as LoaderController;
            _instance = Instantiate(prefab);
            return _instance;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Never searches for or creates a loader, so it is safe to call during teardown.
    /// </summary>
    public static LoaderController GetInstanceSafe()
    {
        return _instance;
        
    }

    /// <summary>
    /// Only records the value; Update moves the slider toward it.
    /// </summary>
    public void OnLoadProgress(float prog)
    {
        last_progress = prog;
    }

    public void SetProgress(float prog)
    {
        last_progress = prog;
        slider.value = prog;
        sliderValue = prog;
    }


    #endregion


    /// <summary>
    /// Keeps a single loader: any extra copy destroys itself, and the kept one survives scene
    /// loads.
    /// </summary>
    void Awake()
    {
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (MainController.KeepProgress)
        {
            SetProgress(MainController.PreloadingProgress);
            text.text = string.Format("{0}%", Mathf.Round(MainController.PreloadingProgress * 100));
        }
    }

    /// <summary>
    /// Refreshes the hint texts each time the loader is shown, and keeps the button disabled until
    /// WaitTerrainUpdate enables it.
    /// </summary>
    protected void OnEnable()
    {
        _isPaused = false;

        HintTitle.text = Global.LoaderHintTitle;
        HintMessage.text = Global.LoaderHintText;
        HintFresco.sprite = CalsatroProvider.GetIcon(Global.LoaderFrescoId);

        _button = HorizontalCalsatroLayout.GetComponentInChildren<Button>();
        if (_button != null)
        {
            _button.enabled = true;
            _button.GetComponent<Button>().onClick.AddListener(() => { Begin(); });
            _button.interactable = false;
        }

        ContentResizer.Resize();
    }

    protected void OnDisable()
    {
        CursorController.Ignored = false;
    }

    protected void OnDestroy()
    {
        _applicationExit = true;
        if (MainController.KeepProgress)
        {
            MainController.PreloadingProgress = slider.value;
        }   
    }

    /// <summary>
    /// Example: slider 0.5, progress 0.3 and a frame of 0.02 s give max(0.5001, 0.3) = 0.5001. A
    /// creeping value stays capped at 0.99 while progress is below 1.
    /// </summary>
    void Update()
    {
        if (_isPaused) return;

        var currentProgress = last_progress;

        float val = currentProgress;
        val = Mathf.Max(slider.value + MinimalSpeed * Time.deltaTime, currentProgress);

        if (val > currentProgress && currentProgress < 1.0f) { 
            val = Mathf.Min(val, 0.99f); 
        }

        slider.value = val;
        sliderValue = val;

        text.text = string.Format("{0}%", Mathf.Round(val * 100));

        
        time += Time.deltaTime;

        // While real progress is below 0.9, unused assets are unloaded every five seconds.
        if (time > 5.0f && last_progress < 0.9f)
        {
            time = 0;
            Resources.UnloadUnusedAssets();
        }
				
		if (ExternalControl) 
		{
			return;
		}
        
        if (last_progress >= 0.9f)
        {
            MainController.CanActivate();
        }

        // HideLoader is consulted only once the value reaches 1, because the && short-circuits.
        if (val >= 1.0f && MainController.HideLoader())
        {
            Pause();
        }

        if (MainController.KeepProgress)
        {
            MainController.PreloadingProgress = slider.value;
        }
    }

    /// <summary>
    /// Without a button there is nothing to wait for, so the loader hides at once.
    /// </summary>
    void Pause()
    {
        if (_button == null)
        {
            Begin();
            return;
        }

        _isPaused = true;
        StartCoroutine(WaitTerrainUpdate());
    }

    /// <summary>
    /// Shows 99% until the map view reports loaded, then shows 100%, sets the cursor to ignored and
    /// enables the button.
    /// </summary>
    IEnumerator WaitTerrainUpdate()
    {
        text.text = "99%";
        MapViewController mvc = MapViewController.GetCurrent();
        mvc.InvokeOnTerrainUpdated();
        yield return null;
        while (!mvc.MapViewLoaded())
        {
            yield return null;
        }
        text.text = "100%";
        CursorController.Ignored = true;
        _button.interactable = true;
    }

    void Begin()
    {
        _isPaused = false;

        SetProgress(0);
        text.text = "0%";
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts as loading while the loader is active and its button is not yet clickable.
    /// </summary>
    public bool IsLoading()
    {
        return gameObject.activeSelf && !_button.interactable;
    }

}
