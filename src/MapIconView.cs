/*
 * Presents a map marker with world-space sprite renderers: background and icon set by id, an
 * optional label, and a click raised from OnMouseUp to a callback that callers can assign.
 */
using UnityEngine;

public class MapIconView : MonoBehaviour
{
	[SerializeField]
	SpriteRenderer background;

	[SerializeField]
	SpriteRenderer icon;

	[SerializeField]
	GameLabelView label;

	public SpriteRenderer[] SpriteRenderers;

	public System.Action OnPointerClick = delegate { };
	public SortingLayerExtension SortingLayerExtension;
	public MeshRenderer MeshRendererCache;

	/// <summary>
	/// Uses the background sprite's bounds, which are not scaled by the transform.
	/// </summary>
	public float Width
	{
		get { return background.sprite.bounds.size.x; }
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

	/// <summary>
	/// OnMouseUp is a Unity message that needs a collider, so clicks register only when this object
	/// has one.
	/// </summary>
	void OnMouseUp()
	{
		this.OnPointerClick();
	}
}
