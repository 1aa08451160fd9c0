/*
 * Presents a map marker on a UI canvas: background and icon sprites set by id, an optional label,
 * and pointer clicks routed through the EventSystem to a callback that callers can assign.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class MapIcon2DView : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	Image background;

	[SerializeField]
	Image icon;

	[SerializeField]
	GameLabel2DView label;

	RectTransform labelRect;

	/// <summary>
	/// Starts as an empty delegate, so a click with no subscriber does nothing.
	/// </summary>
	public System.Action OnPointerClick = delegate { };

	/// <summary>
	/// Read from the background rect's sizeDelta, so the value is in that rect's local units.
	/// </summary>
	public float Width
	{
		get { return background.rectTransform.sizeDelta.x; }
	}

	public string BackgroundId
	{
		get
		{
			return this.background.sprite.name;
		}

		set
		{
			this.background.sprite = BackgroundIconsProvider.GetRegular(value);
		}
	}

	public string IconId
	{
		get
		{
			return this.icon.sprite.name;
		}

		set
		{
			this.icon.sprite = IconProvider.GetIcon(value);
		}
	}

	public bool ShowLabel
	{
		get
		{
			return this.label.gameObject.activeSelf;
		}

		set
		{
			this.label.gameObject.SetActive(value);
		}
	}

	public string LabelText
	{
		get
		{
			return this.label.Text;
		}

		set
		{
			this.label.Text = value;
		}
	}

	#region IPointerClickHandler implementation

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		this.OnPointerClick();
	}

	#endregion

	/// <summary>
	/// Caches the label's RectTransform on the first call and changes only its anchored y, to the
	/// given height.
	/// </summary>
	public void SetLabelHeight(float height)
	{
		if (labelRect == null)
			labelRect = label.GetComponent<RectTransform>();
		Vector2 pos = labelRect.anchoredPosition;
		pos.y = height;
		labelRect.anchoredPosition = pos;
	}
}
