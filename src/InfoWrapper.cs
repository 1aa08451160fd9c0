/*
 * Static helpers for the device form factor and the app's rating state. IsTablet works out the
 * screen aspect ratio once, caches it and reuses it on later reads. For example, 1024x768 gives
 * 1.33 and counts as a tablet, while 1920x1080 gives 1.78 and does not.
 */
using UnityEngine;
using System;

public class InfoWrapper
{
    public static bool IsMobile = true;
    private static float _aspectRate = -1;
    private static bool _isTablet;

    #region Interface

    public static bool IsTablet
    {
        get
        {
            if (_aspectRate < 0)
            {
                _aspectRate = (float)Screen.width / Screen.height;                
                _isTablet = _aspectRate < 1.45;
            }
            return _isTablet;
        }
    }

    public static string AppUrl
    {
        get
        {
			return GlobalConfig.Instance.GooglePlayUrl;
        }
    }

    public static bool WasEverRated { get { return GlobalState.Instance.WasEverRated; } }
    /// <summary>
    /// A rating counts only if it was made for the current configured version, so a new version
    /// makes this false again.
    /// </summary>
    public static bool WasRated { get { return WasEverRated && GlobalState.Instance.LastRatedVersion == GlobalConfig.Instance.Version; } }

    #endregion
}
