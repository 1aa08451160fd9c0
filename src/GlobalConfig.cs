using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;


// json fields and the singleton instance
public class GlobalConfig
{
    // actually show or hide information message
    public bool ShowInformationMessage;
    public string Version;
	public string FacebookURL;
	public string TwitterURL;
	public string VkURL;
	public string Website;
	public string WeiboURL;
    public string FullVersion;
    public int HDMinHeight;
    public float HDScale;
    public string HDPostfix;
    public int MDMinHeight;
    public float MDScale;
    public string MDPostfix;
    public float SDScale;
    public string SDPostfix;
    public string CityName;
    public int StartTurn;
    public int StartYear;
    public int EndTurn;
    public int StepYear;
    public int NilometerLevel;
    public int PopulationLimit;
    public int Population;
    public float RiotChance;
    public float RaidChance;
    public string CityMap;
    public string EgyptMap;
    public string TutorialDoneEvent;
    public bool UseManualLocalization;
    public string ManualLocalizationFile;
    public string CurrentBuildingNotEnoughResourcesEventId;
    public float DialogScrollSpeed;
    public string GenerateScoresScreenRestart;
    public string GenerateScoresScreenExit;
    public string DefaultSocialIcon;
    public string OnAutoSaveFunction;
    public string OnQuickSaveFunction;
    public string GooglePlayUrl;
    public string AppStoreUrl;
	public string SteamUrl;
	public bool CanPlayAfterWin;
    public string RollbackVersion;
    public string RollbackUrl;
    // if story dlc enabled
    public bool StoryDlcEnabled;
	//banner/interstitial is displayed every AdsEveryTurn turns
	public int AdsEveryTurn;
	//interstitial is displayed every AdsEveryTime minutes
	public float AdsEveryTime;
	//if this instruction is commented, there is no access to Save/Load/Restart/MainMenu until the first rider is finished
	public bool Demo;
    // min required memory size for game
    public int RequiredRam; 

    //singleton instance
    static private GlobalConfig _instance = null;
    /// <summary>
    /// The first read loads global.json, and later reads return the same object.
    /// </summary>
    public static GlobalConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Config.LoadGlobalConfig();
            }
            return _instance;
        }
        // Assignment only takes effect while nothing is loaded. Once Instance has been read or
        // set, later values are silently ignored.
        set
        {
            if (_instance == null)
            {
                _instance = value;
            }
        }
    }
    //if singleton isn't assigned this method returns false
    public static bool ConfigLoaded()
    {
        // Only checks the field and never triggers a load.
        return _instance != null;
    }

}
