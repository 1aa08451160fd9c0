/*
 * Stores player settings and progress flags in Unity PlayerPrefs behind a single, lazily created
 * instance. Each property maps to one constant key. The private helpers at the end read with a
 * default when a key is absent, and write followed by an immediate PlayerPrefs.Save, so a value
 * survives even if the game stops right after it is set. Stats and gallery concepts build their
 * keys by joining a prefix to an id given by the caller. The camera sensitivity getters turn a
 * stored index into a multiplier from a fixed table.
 */
using UnityEngine;

public class GlobalState
{
    //значения, записанные с помощью PlayerPrefs
    private const string FIRST_RUN = "firstRun";

    private const string FULL_VERSION = "fullVersion";

    private const string TUTORIAL_PASSED = "tutorialPassed";

    private const string LAST_USERNAME = "lastUsername";

    private const string SOUNDS_VOLUME = "soundsVolume";

    private const string MUSIC_VOLUME = "musicVolume";

    private const string SELECTED_LANGUAGE = "selectedLanguage";

    // Options: 0 - none, 1 - weekly, 2 - monthly, 3 - yearly
    private const string AUTOSAVE_FREQUENCY = "autosaveFrequency";

    // Options: 0 - mobile, 1 - low, 2 - medium, 3 - high
    private const string GRAPHICS_QUALITY = "graphicsQuality";

    // Options: 0 - off, 1 - 2, 2 - 4, 3 - 8
    private const string ANTI_ALIASING = "antiAliasing";

    // Options: 0 - off, 1 - 2x, 2 - 4x, 3 - 8x
    private const string ANISOTROPIC = "anisotropic";

    // Options: 0 - full res, 1 - half res, 2 - quater res
    private const string TEXTURE_RES = "textureRes";

    // Options: 0 - off, 1 - hard shadows, 2 - soft shadows
    private const string SHADOW_QUALITY = "shadowQuality";

    // Options: 0 - low, 1 - medium, 2 - high, 3 - very high
    private const string SHADOW_RESOLUTION = "shadowResolution";

    private const string VSYNC_COUNT = "vSyncCount";

    private const string Drag_With_Joystick = "dragWithJoystick";

    private const string KEYBOARD_SENSITIVE = "keyboardSensitive";

    private const string MOUSE_SENSITIVE = "mouseSensitive";

    /// <summary>
    /// SetStat and GetStat prepend this, so a stat named wins is stored under steamStat.wins.
    /// </summary>
    private const string STAT_PREFIX = "steamStat.";

    //// from OtherStateController:
    // if is simpleFow
    private const string SIMPLE_FOW = "simpleFow";
    // if was ever rated (in store application)
    private const string WAS_EVER_RATED = "wasEverRated"; // bool variable 
    // last rated version (to know if we need to request game review)
    private const string LAST_RATED_VERSION = "lastRatedVersion";

    //// from GraphicsController:
    private const string OPTIMIZE_GRAPHICS = "optimizeGraphics";

    // concepts and concept years
    private const string CONCEPT_PREFIX = "gallery_concept_";
    /// <summary>
    /// Years use their own prefix, so a concept's flag and its year are kept under separate keys.
    /// </summary>
    private const string CONCEPT_YEAR_PREFIX = "gallery_year_concept_";

    private const string SESSION_NUM = "session_number";
    private const string LAST_TURN = "last_turn";

    // last event important for error logging
    private const string LAST_EVENT = "last_event";

    //singleton instance
    private static GlobalState _instance = null;
    /// <summary>
    /// Created on first read, and the private constructor makes this the only way to get an
    /// instance. The instance has no fields of its own, so every value lives in PlayerPrefs.
    /// </summary>
    public static GlobalState Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GlobalState();
            }
            return _instance;
        }
    }

    //camera sensetives (for wasd or mouse)
    private static readonly float[] _sensetive = new float[] { 0.25f, 0.50f, 0.75f, 1.00f, 1.25f, 1.50f, 1.75f };
    /// <summary>
    /// Private, so no second instance can be built.
    /// </summary>
    private GlobalState()
    {
    }

    //getters
    public float CameraKeyboardSensitive { get { return _sensetive[CameraKeyboardSensitiveIndex]; } }
    /// <summary>
    /// The stored index picks a multiplier from the table. With nothing stored the index is 3,
    /// which gives 1.00. An index outside 0 to 6 throws IndexOutOfRangeException.
    /// </summary>
    public float CameraMouseSensitive { get { return _sensetive[CameraMouseSensitiveIndex]; } }

    //getter-setters
    public int VSyncCount
    {
        // Graphics keys that were never set read as 0, the first option of each setting.
        get { return getInt(VSYNC_COUNT); }
        set { setInt(VSYNC_COUNT, value); }
    }

    public int ShadowResolution
    {
        get { return getInt(SHADOW_RESOLUTION); }
        set { setInt(SHADOW_RESOLUTION, value); }
    }

    public int ShadowQuality
    {
        get { return getInt(SHADOW_QUALITY); }
        set { setInt(SHADOW_QUALITY, value); }
    }

    public int TextureRes
    {
        get { return getInt(TEXTURE_RES); }
        set { setInt(TEXTURE_RES, value); }
    }

    public int Anisotropic
    {
        get { return getInt(ANISOTROPIC); }
        set { setInt(ANISOTROPIC, value); }
    }

    public int AntiAliasing
    {
        get { return getInt(ANTI_ALIASING); }
        set { setInt(ANTI_ALIASING, value); }
    }

    public int GraphicsQuality
    {
        get { return getInt(GRAPHICS_QUALITY); }
        set { setInt(GRAPHICS_QUALITY, value); }
    }

    public bool TutorialPassed
    {
        get { return getBool(TUTORIAL_PASSED); }
        set { setBool(TUTORIAL_PASSED, value); }
    }

    public string LastUsername
    {
        get { return getString(LAST_USERNAME); }
        set { setString(LAST_USERNAME, value); }
    }

    public bool FirstRun
    {
        // Reads false until something writes true, because getBool defaults to false.
        get { return getBool(FIRST_RUN); }
        set { setBool(FIRST_RUN, value); }
    }

    public bool FullVersion
    {
        get { return getBool(FULL_VERSION); }
        set { setBool(FULL_VERSION, value); }
    }

    public string SelectedLanguageCode
    {
        get { return getString(SELECTED_LANGUAGE); }
        set { setString(SELECTED_LANGUAGE, value); }
    }

    public float SoundsVolume
    {
        // Volumes default to 1.0 when never saved, where most other values here default to 0.
        get { return getFloat(SOUNDS_VOLUME, 1.0f); }
        set { setFloat(SOUNDS_VOLUME, value); }
    }

    public float MusicVolume
    {
        get { return getFloat(MUSIC_VOLUME, 1.0f); }
        set { setFloat(MUSIC_VOLUME, value); }
    }

    public AutosaveFreq AutosaveFrequency
    {
        // Stored as the enum's integer. When the key is absent, the YEARLY value is returned.
        get { return (AutosaveFreq)getInt(AUTOSAVE_FREQUENCY, (int)AutosaveFreq.YEARLY); }
        set { setInt(AUTOSAVE_FREQUENCY, (int)value); }
    }

    public int CameraKeyboardSensitiveIndex
    {
        // The default index 3 selects 1.00 in the sensitivity table, as it does for the mouse
        // below.
        get { return getInt(KEYBOARD_SENSITIVE, 3); }
        set { setInt(KEYBOARD_SENSITIVE, value); }
    }

    public int CameraMouseSensitiveIndex
    {
        get { return getInt(MOUSE_SENSITIVE, 3); }
        set { setInt(MOUSE_SENSITIVE, value); }
    }
    
	//store app rate dialog popped up
	public bool WasEverRated
	{
		get { return getBool(WAS_EVER_RATED); }
		set { setBool(WAS_EVER_RATED, value); }
	}

	//for what version last rate request taken
	public string LastRatedVersion
	{
		get { return getString(LAST_RATED_VERSION); }
		set { setString(LAST_RATED_VERSION, value); }
	}

    public bool UseGrapicOptimization
    {
        get { return getBool(OPTIMIZE_GRAPHICS); }
        set { setBool(OPTIMIZE_GRAPHICS, value); }
    }

    public int SessionNumber
    {
        get { return getInt(SESSION_NUM); }
        set { setInt(SESSION_NUM, value); }
    }

    public int LastTurn
    {
        get { return getInt(LAST_TURN); }
        set { setInt(LAST_TURN, value); }
    }

	public string LastSeenEvent
	{
		get { return getString(LAST_EVENT); }
		set { setString(LAST_EVENT, value); }
	}

    //Stat (key value map) settings
    public void SetStat(string statName, int value)
    {
        setInt(STAT_PREFIX + statName, value);
    }

    public int GetStat(string statName)
    {
        // A stat that was never written reads as 0.
        return getInt(STAT_PREFIX + statName);
    }

    // user achievably gallery concepts
    public void SetConcept(string id, bool value)
    {
        setBool(CONCEPT_PREFIX + id, value);
    }

    public bool GetConcept(string id)
    {
        // A concept that was never written reads as not achieved.
        return getBool(CONCEPT_PREFIX + id, false);
    }

    // years of achieved gallery concepts (years of chapters)
    public void SetConceptYear(string id, int value)
    {
        setInt(CONCEPT_YEAR_PREFIX + id, value);
    }

    public int GetConceptYear(string id)
    {
        // A year that was never written reads as 0.
        return getInt(CONCEPT_YEAR_PREFIX + id, 0);
    }

    public bool DragWithJoystick
    {
        get { return getBool(Drag_With_Joystick, false); }
        set
        {
            // Saved first, then copied to MapDragController's static flag so dragging behaviour
            // changes at once.
            setBool(Drag_With_Joystick, value);
            MapDragController.DragWithJoystick = value;

            GameController currentController = GameController.CurrentGameController();
            // With no current game controller, only the saved value and the static flag change.
            if (currentController != null) 
                    currentController.MobileInputController.SetActive(value);
        }
    }

    #region private getters-setters

    //ints
    private int getInt(string propertyName, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(propertyName, defaultValue);
    }

    //strings
    private string getString(string propertyName)
    {
        // A missing string key reads as the empty string.
        return PlayerPrefs.GetString(propertyName, "");
    }

    //floats
    private float getFloat(string propertyName, float defaultValue = 0f)
    {
        return PlayerPrefs.GetFloat(propertyName, defaultValue);
    }

    //bools
    private bool getBool(string propertyName, bool defaultValue = false)
    {
        // Bools are stored as the ints 1 and 0. A stored value above 0 reads true, and 0 or a
        // negative value reads false.
        return PlayerPrefs.GetInt(propertyName, defaultValue ? 1 : 0) > 0;
    }

    //int setter
    private void setInt(string propertyName, int val)
    {
        PlayerPrefs.SetInt(propertyName, val);
        // Save runs on every setter call, so several setters in a row each write the preferences
        // out.
        PlayerPrefs.Save();
    }

    //strings setter
    private void setString(string propertyName, string val)
    {
        PlayerPrefs.SetString(propertyName, val);
        PlayerPrefs.Save();
    }

    //float setter
    private void setFloat(string propertyName, float val)
    {
        PlayerPrefs.SetFloat(propertyName, val);
        PlayerPrefs.Save();
    }

    //bool setters
    private void setBool(string propertyName, bool val)
    {
        PlayerPrefs.SetInt(propertyName, val ? 1 : 0);
        PlayerPrefs.Save();
    }
    #endregion

}
