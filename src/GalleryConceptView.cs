/*
 * A clickable thumbnail for one gallery concept. It shows the concept's icon, greyed out with a
 * lock when locked, and a border when Selected. Hovering shows a tooltip with the title and the
 * lock state. For a locked concept, the tooltip also lists the requirements taken from the static
 * _map. Clicking passes the view to OnSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class GalleryConceptView : ContextView<GalleryConceptContext>, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
{
  public Image Hover;

  public Image Background;

  public Image Border;

  public Image Lock;

  public Material Grayscale;

  private RectTransform _rectTransform;

  [HideInInspector]
  public TooltipView Tooltip;

  /// <summary>
  /// Maps a concept id to pairs of localization keys, a setting name and its value; each pair is
  /// rendered as a yellow "name: value" line.
  /// </summary>
  private static readonly Dictionary<string, List<KeyValuePair<string, string>>> _map = new Dictionary<string, List<KeyValuePair<string, string>>>()
  {
    {
      "Tomb_Aha",
      new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>("ui_wonder_settings_form", "ui_wonder_tooltip_mastaba")
      }
    },
    {
      "Tomb_Hotepsekhemwy",
      new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>("ui_wonder_settings_gallery", "ui_wonder_tooltip_single")
      }
    },
    {
      "joser",
      new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>("ui_wonder_settings_form", "ui_wonder_tooltip_step_pyramid"),
        new KeyValuePair<string, string>("ui_wonder_settings_size", "ui_wonder_tooltip_high")
      }
    },
    {
      "Tomb_Sneferu_1",
      new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>("ui_wonder_settings_form", "ui_wonder_tooltip_right_pyramid"),
        new KeyValuePair<string, string>("ui_wonder_settings_size", "ui_wonder_tooltip_high")
      }
    },
    {
      "Tomb_Cheops",
      new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>("ui_wonder_settings_form", "ui_wonder_tooltip_right_pyramid"),
        new KeyValuePair<string, string>("ui_wonder_settings_size", "ui_wonder_tooltip_colossal")
      }
    },
    {
      "Tomb_Menkaure",
      new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>("ui_wonder_settings_form", "ui_wonder_tooltip_right_pyramid")
      }
    },
    {
      "Tomb_Unas",
      new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>("ui_wonder_settings_form", "ui_wonder_tooltip_right_pyramid")
      }
    }
  };

  /// <summary>
  /// Starts as a no-op, so a click can invoke it before any handler is assigned.
  /// </summary>
  public Action<GalleryConceptView> OnSelected = _ => {};

  protected void Awake()
  {
    this._rectTransform = this.GetComponent<RectTransform>();
  }

  protected void Start()
  {
    this.Hover.gameObject.SetActive(false);
    this.Border.gameObject.SetActive(false);
    this.Lock.gameObject.SetActive(false);
  }

  protected override void UpdateState()
  {
    this.Lock.gameObject.SetActive(!this.GetContext().Unlocked);
    this.Background.sprite = ConceptProvider.GetIcon(this.GetContext().ImageId);
    // A null material restores the default UI material; locked concepts use the grayscale one.
    this.Background.material = this.GetContext().Unlocked ? null : this.Grayscale;
  }

  /// <summary>
  /// The selection state lives only in the Border's active flag.
  /// </summary>
  public bool Selected
  {
    get
    {
      return this.Border.gameObject.activeSelf;
    }
    set
    {
      this.Border.gameObject.SetActive(value);
    }
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    this.OnSelected.Invoke(this);
  }

  public void OnPointerEnter(PointerEventData eventData)
  {
    this.Hover.gameObject.SetActive(true);
    this.UpdateTooltip();
    this.Tooltip.ShowImmediately();
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    // On mobile the exit is ignored, so the hover highlight and tooltip stay up after a tap.
    if (InfoWrapper.IsMobile)
      return;
    this.Hover.gameObject.SetActive(false);
    this.Tooltip.HideImmediately();
  }

  private void UpdateTooltip()
  {
    Vector3 position = Vector3.zero;
    // Moves half the width left and half the height up from the pivot, which is the top-left
    // corner when the pivot is centred: 200×100 gives (-100, 50).
    position.x -= this._rectTransform.rect.width * 0.5f;
    position.y += this._rectTransform.rect.height * 0.5f;
    this.Tooltip.transform.position = this._rectTransform.TransformPoint(position);
    StringBuilder stringBuilder = new StringBuilder();
    // Tomb_Menkaure shares the Giza tombs title instead of its own.
    string title = this.GetContext().Id == "Tomb_Menkaure" ? LocalizationManager.Get("wonder_giza_tombs_title", new object[0]) : LocalizationManager.Get(this.GetContext().Title, new object[0]);
    stringBuilder.AppendLine(string.Format("<color=blue>{0}</color>", title));
    // Unlocked concepts get a green status line and a yellow hint; locked ones get a red status
    // line followed by requirements.
    if (this.GetContext().Unlocked)
    {
      stringBuilder.AppendLine(string.Format("<color=green>{0}</color>", LocalizationManager.Get("ui_gallery_unlocked_concept", new object[0])));
      stringBuilder.Append(string.Format("<color=yellow>{0}</color>", LocalizationManager.Get("ui_gallery_unlocked_concept_hint", new object[0])));
    }
    else
    {
      stringBuilder.AppendLine(string.Format("<color=red>{0}</color>", LocalizationManager.Get("ui_gallery_locked_concept", new object[0])));
      // Ids missing from _map get only the generic requirements_2 text.
      if (GalleryConceptView._map.ContainsKey(this.GetContext().Id))
      {
        if (this.GetContext().Id == "Tomb_Menkaure")
        {
          // Menkaure's requirement names all three Giza tombs, joined by commas.
          string gizaTombTitles = LocalizationManager.Get("wonder_title_Tomb_Cheops", new object[0]) + ", " + LocalizationManager.Get("wonder_title_Tomb_Khafra", new object[0]) + ", " + LocalizationManager.Get("wonder_title_Tomb_Menkaure", new object[0]);
          stringBuilder.Append(LocalizationManager.Get("ui_gallery_locked_concept_requirements_3", gizaTombTitles));
          stringBuilder.Append(string.Join("\n", GalleryConceptView._map[this.GetContext().Id].Select<KeyValuePair<string, string>, string>(x => string.Format("<color=yellow>{0}: {1}</color>", LocalizationManager.Get(x.Key, new object[0]), LocalizationManager.Get(x.Value, new object[0]))).ToArray<string>()));
        }
        else
        {
          // Other mapped ids get a requirement line naming the concept, then one line per _map
          // pair joined with line breaks.
          stringBuilder.AppendLine(LocalizationManager.Get("ui_gallery_locked_concept_requirements", this.GetContext().Title));
          stringBuilder.Append(string.Join("\n", GalleryConceptView._map[this.GetContext().Id].Select<KeyValuePair<string, string>, string>(x => string.Format("<color=yellow>{0}: {1}</color>", LocalizationManager.Get(x.Key, new object[0]), LocalizationManager.Get(x.Value, new object[0]))).ToArray<string>()));
        }
      }
      else
        stringBuilder.Append(LocalizationManager.Get("ui_gallery_locked_concept_requirements_2", this.GetContext().Title));
    }
    this.Tooltip.text = stringBuilder.ToString();
  }
}
