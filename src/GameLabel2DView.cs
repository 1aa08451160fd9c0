/*
 * A UI label whose Text setter turns an "<icon=NAME/>" tag into an icon-only display when an icon
 * object is assigned. It then swaps the green, red and blue color tags for fixed hex colours.
 * Image components are fetched on first use and cached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class GameLabel2DView : MonoBehaviour
{
  private const string TAG_OPEN = "<icon=";
  private const string TAG_CLOSE = "/>";

  [SerializeField]
  private GameObject label_background;
  [SerializeField]
  private Text label_mesh;
  [SerializeField]
  private GameObject icon_sprite;

  private Image _backgroundRenderer;
  private Image _iconRenderer;

  private Image BackgroundRenderer
  {
    get
    {
      return this._backgroundRenderer ?? (this._backgroundRenderer = (Image) this.label_background.GetComponent<Image>());
    }
  }
  private Image IconRenderer
  {
    get
    {
      return this._iconRenderer ?? (this._iconRenderer = (Image) this.icon_sprite.GetComponent<Image>());
    }
  }
 
  public void SetBackground(string backgroundId)
  {
    this.BackgroundRenderer.sprite = BackgroundProvider.GetIcon(backgroundId);
  }

  public string Text
  {
    get
    {
      return this.label_mesh.text;
    }
    set
    {
      // Without an icon object, tags are not parsed and pass through as plain text.
      if ((UnityEngine.Object) this.icon_sprite != (UnityEngine.Object) null)
        this.label_mesh.text = this.ReplaceColors(this.ProcessIconTag(value));
      else
        this.label_mesh.text = this.ReplaceColors(value);
    }
  }

  private string ReplaceColors(string result)
  {
    if (result == null)
      return null;
    result = this.ChangeColor(result, "green", "#00ff00ff");
    result = this.ChangeColor(result, "red", "#ff3f3fff");
    result = this.ChangeColor(result, "blue", "#60b0f4ff");
    return result;
  }

  private string ChangeColor(string s, string old_color, string new_color)
  {
    // Only exact tags change: "<color=green>+5</color>" becomes "<color=#00ff00ff>+5</color>".
    return s.Replace(string.Format("<color={0}>", (object) old_color), string.Format("<color={0}>", (object) new_color));
  }

  private string ProcessIconTag(string value)
  {
    if (value == null)
      return value;
    // The icon name runs from the end of "<icon=" to the first "/>", so "<icon=coin/>" gives
    // "coin"; the returned text is empty, which hides any other text.
    int num1 = value.IndexOf("<icon=", StringComparison.Ordinal);
    if (num1 >= 0)
    {
      int num2 = num1 + "<icon=".Length;
      int num3 = value.IndexOf("/>", StringComparison.Ordinal);
      int length = num3 - num2;
      string icon = value.Substring(num2, length);
      this.label_mesh.gameObject.SetActive(false);
      this.icon_sprite.SetActive(true);
      this.IconRenderer.sprite = TextIconProvider.GetIcon(icon);
      return string.Empty;
    }
    // Without a tag, the text is shown and the icon is hidden.
    this.label_mesh.gameObject.SetActive(true);
    this.icon_sprite.SetActive(false);
    return value;
  }
}
