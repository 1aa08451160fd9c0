/*
 * Static capture flags and a target texture, shared by every instance; no logic.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ScreenCapture : MonoBehaviour
{
    public static bool Active;
    public static bool Completed;
    public static Texture2D Target;
}
