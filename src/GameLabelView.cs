/*
 * A world-space label built from a SpriteRenderer background, an optional icon sprite and a text
 * mesh. The Text setter handles icon tags and color names the same way as the UI variant. It then
 * stretches the background to fit whichever of text or icon is showing. The renderers are fetched
 * on first use and cached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameLabelView : MonoBehaviour
{
  private const string TAG_OPEN = "<icon=";
  private const string TAG_CLOSE = "/>";
  [SerializeField]
  private GameObject label_background;
  [SerializeField]
  private Text label_mesh;
  [SerializeField]
  private GameObject icon_sprite;
  private SpriteRenderer _backgroundRenderer;
  private SpriteRenderer _iconRenderer;
  private MeshRenderer _labelRenderer;

  private SpriteRenderer BackgroundRenderer
  {
    get
    {
      return this._backgroundRenderer ?? (this._backgroundRenderer = this.label_background.GetComponent<SpriteRenderer>());
    }
  }
  private SpriteRenderer IconRenderer
  {
    get
    {
      return this._iconRenderer ?? (this._iconRenderer = this.icon_sprite.GetComponent<SpriteRenderer>());
    }
  }
  private MeshRenderer LabelRenderer
  {
    get
    {
      return this._labelRenderer ?? (this._labelRenderer = this.label_mesh.GetComponent<MeshRenderer>());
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
      if (this.icon_sprite != null)
      {
        this.label_mesh.text = this.ReplaceColors(this.ProcessIconTag(value));
        // Empty text means the icon tag was used or the input was empty, so the background is
        // sized from the icon's bounds.
        if (string.IsNullOrEmpty(this.label_mesh.text))
          this.UpdateBackground(this.IconRenderer.bounds.size);
        else
          this.UpdateBackground(this.LabelRenderer.bounds.size);
      }
      else
      {
        this.label_mesh.text = this.ReplaceColors(value);
        // Without an icon object, the background always follows the text mesh bounds.
        this.UpdateBackground(this.LabelRenderer.bounds.size);
      }
    }
  }

  private string ReplaceColors(string result)
  {
    if (result == null)
      return result;
    result = this.ChangeColor(result, "green", "#00ff00ff");
    result = this.ChangeColor(result, "red", "#ff3f3fff");
    result = this.ChangeColor(result, "blue", "#60b0f4ff");
    return result;
  }

  private string ChangeColor(string s, string old_color, string new_color)
  {
    return s.Replace(string.Format("<color={0}>", old_color), string.Format("<color={0}>", new_color));
  }

  private string ProcessIconTag(string value)
  {
    if (value == null)
      return value;
    // The icon name runs from the end of "<icon=" to the first "/>"; any other text is dropped.
    int tagStart = value.IndexOf("<icon=");
    if (tagStart >= 0)
    {
      int iconStart = tagStart + "<icon=".Length;
      int tagEnd = value.IndexOf("/>");
      int length = tagEnd - iconStart;
      string icon = value.Substring(iconStart, length);
      this.label_mesh.gameObject.SetActive(false);
      this.icon_sprite.SetActive(true);
      this.IconRenderer.sprite = TextIconProvider.GetIcon(icon);
      return string.Empty;
    }
    this.label_mesh.gameObject.SetActive(true);
    this.icon_sprite.SetActive(false);
    return value;
  }

  private void UpdateBackground(Vector3 b)
  {
    // Scales component-wise: a 1×1 sprite under unit lossy scale with content bounds of 3×0.5
    // gives a local scale of 6×1.
    Vector3 backgroundScale = this.BackgroundRenderer.sprite.bounds.size;
    backgroundScale.Scale(this.transform.lossyScale);
    backgroundScale.Scale(b * 2f);
    this.label_background.transform.localScale = backgroundScale;
    // Text ending in the character 1 gets a leading space, added after the background has already
    // been sized.
    if (!this.label_mesh.text.EndsWith("1", StringComparison.OrdinalIgnoreCase))
      return;
    this.label_mesh.text = " " + this.label_mesh.text;
  }
}
