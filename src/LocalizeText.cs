/*
 * Fills a UI Text with the localized string for its key and rewrites named color tags into hex
 * color tags, once at Start and again whenever Key is assigned.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour {

    public string LocalizationKey;

    private Text label;

    public string Key {
        get {
            return LocalizationKey;
        }
        set {
            LocalizationKey = value;
            // The setter can run before Start, so the Text component is fetched here if it has not
            // been cached yet.
            if (label == null) {
                label = GetComponent<Text>();
            }
            label.text = ReplaceColors(LocalizationManager.Get(LocalizationKey));
        }
    }

    // Use this for initialization
    void Start() {
        label = GetComponent<Text>();
        label.text = ReplaceColors(LocalizationManager.Get(LocalizationKey));
    }

    private string ReplaceColors(string result) {
        result = ChangeColor(result, "green", "#00ff00ff");
        result = ChangeColor(result, "red", "#ff3f3fff");
        result = ChangeColor(result, "blue", "#60b0f4ff");
        result = ChangeColor(result, "gray", "#bebebeff");
        result = ChangeColor(result, "purple", "#FF00E3FF");
        result = ChangeColor(result, "magenta", "#ee72ffFF");
        return result;
    }

    /// <summary>
    /// Example: "&lt;color=red&gt;" becomes "&lt;color=#ff3f3fff&gt;"; only that exact lowercase
    /// form matches, and closing tags are left alone.
    /// </summary>
    private string ChangeColor(string s, string old_color, string new_color) {
        return s.Replace(String.Format("<color={0}>", old_color), String.Format("<color={0}>", new_color));
    }
}
