/*
 * Holds static screen-scale settings. Init chooses the SD, MD or HD tier by comparing the pixel
 * width with GlobalConfig's thresholds, and CurrentPostfix turns that tier into a config postfix.
 * Awake re-detects the tier and clears the per-scene flag. Start then applies a reference
 * resolution and scale factor to canvas scalers: to every loaded CanvasScaler once per process,
 * and to the active scene's root scalers once per scene load.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameScaler : MonoBehaviour
{
  public static GameScale GameScale;
  public static int PixelWidth;
  public static int PixelHeight;
  private static bool _resInited;
  private static bool _sceneInited;
  private static float K = 0.000699f;
  private static float B = 0.020979f;
  

  /// <summary>
  /// Re-runs Init from the main camera on every read, so the postfix follows the current camera
  /// size.
  /// </summary>
  public static string CurrentPostfix
  {
    get
    {
      GlobalConfig instance = GlobalConfig.Instance;
      GameScaler.Init();
      switch (GameScaler.GameScale)
      {
        case GameScale.MD:
          return instance.MDPostfix;
        case GameScale.HD:
          return instance.HDPostfix;
        default:
          return instance.SDPostfix;
      }
    }
  }

  private void Awake()
  {
    GameScaler._sceneInited = false;
    // Zero means the size is measured from Camera.main, which therefore must exist.
    GameScaler.UpdateGameScale(0, 0);
  }

  private void Start()
  {
    // Uses the size Awake stored, so it depends on Awake running first.
    GameScaler.UpdateCanvasScalers(GameScaler.PixelWidth, GameScaler.PixelHeight);
  }

  public static void UpdateGameScale(int new_width = 0, int newHeight = 0)
  {
    if (new_width == 0)
      GameScaler.Init();
    else
      GameScaler.Init(new_width, newHeight);
  }

  private static void UpdateCanvasScalers(int width, int heigth)
  {
    // The scale factor grows linearly with Screen.height, not with the height argument: at 1080 it
    // is 0.000699×1080 + 0.020979 ≈ 0.776, applied as ×1.2 ≈ 0.931.
    float num1 = K * Screen.height + B;
    float num3 = (float) width / (float) heigth;
    // Chooses by aspect ratio: below 1.4 uses 2345×1536, above 2.0 uses 2800×1620, otherwise
    // 2376×1620, so 1920/1080 ≈ 1.78 picks 2376×1620.
    Vector2 referenceResolution = num3 < 1.4f ? new Vector2(2345f, 1536f) : (num3 > 2.0f ? new Vector2(2800f, 1620f) : new Vector2(2376f, 1620f));
    if (!GameScaler._resInited)
    {
      // FindObjectsOfTypeAll also returns inactive objects and loaded objects outside the scene;
      // this pass runs once, because _resInited is never reset.
      foreach (UnityEngine.Object @object in Resources.FindObjectsOfTypeAll(typeof (CanvasScaler)))
      {
        CanvasScaler canvasScaler = @object as CanvasScaler;
        // A MainCanvas whose Image shows main_menu_background keeps its own settings.
        if (((Object) canvasScaler).name.Equals("MainCanvas", System.StringComparison.Ordinal))
        {
          Image component = ((Component) canvasScaler).GetComponent<Image>();
          if ((UnityEngine.Object) component != (UnityEngine.Object) null && (UnityEngine.Object) component.sprite != (UnityEngine.Object) null && ((Object) component.sprite).name.Equals("main_menu_background", System.StringComparison.Ordinal))
            continue;
        }
        canvasScaler.referenceResolution = referenceResolution;
        canvasScaler.scaleFactor = num1 * 1.2f;
      }
      GameScaler._resInited = true;
    }
    if (GameScaler._sceneInited)
      return;
    // Only CanvasScaler components on root objects are updated here, not those on children.
    foreach (GameObject gameObject in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
    {
      CanvasScaler component = (CanvasScaler) gameObject.GetComponent<CanvasScaler>();
      if (!((UnityEngine.Object) component == (UnityEngine.Object) null))
      {
        if (((Object) component).name.Equals("MainCanvas", System.StringComparison.Ordinal))
        {
          Image component1 = (Image) ((Component) component).GetComponent<Image>();
          if ((UnityEngine.Object) component1 != (UnityEngine.Object) null && (UnityEngine.Object) component1.sprite != (UnityEngine.Object) null && ((Object) component1.sprite).name.Equals("main_menu_background", System.StringComparison.Ordinal))
            continue;
        }
        component.referenceResolution = referenceResolution;
        component.scaleFactor = num1 * 1.2f;
      }
    }
    GameScaler._sceneInited = true;
  }

  private static void Init()
  {
    Camera main = Camera.main;
    GameScaler.Init(main.pixelWidth, main.pixelHeight);
  }

  private static void Init(int pixelWidth, int pixelHeight)
  {
    GlobalConfig instance = GlobalConfig.Instance;
    // Width at or above HDMinHeight gives HD, at or above MDMinHeight gives MD, and anything lower
    // gives SD.
    if (pixelWidth >= instance.HDMinHeight)
      GameScaler.GameScale = GameScale.HD;
    else if (pixelWidth < instance.HDMinHeight && pixelWidth >= instance.MDMinHeight)
      GameScaler.GameScale = GameScale.MD;
    else
      GameScaler.GameScale = GameScale.SD;
    // Phones that are not tablets and report 1850 MB of system memory or less are forced to SD.
    if (InfoWrapper.IsMobile && !InfoWrapper.IsTablet && SystemInfo.systemMemorySize <= 1850)
      GameScaler.GameScale = GameScale.SD;
    GameScaler.PixelWidth = pixelWidth;
    GameScaler.PixelHeight = pixelHeight;
  }
}
