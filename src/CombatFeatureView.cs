/*
 * Shows a combat feature as a background and an icon, both set by id through IconProvider, and
 * relays pointer enter and exit calls to callbacks that callers can assign.
 */
using UnityEngine;

using UnityEngine.UI;

public class CombatFeatureView : MonoBehaviour
{
    public Image Bachground;
    public Image Icon;

	public string BackgroundId
	{
		get
		{
			return this.Bachground.sprite.name;
		}

		set
		{
            this.Bachground.sprite = IconProvider.GetIcon(value);
		}
	}

	public string IconId
	{
		get
		{
			return this.Icon.sprite.name;
		}

        set
        {
            this.Icon.sprite = IconProvider.GetIcon(value);
        }
	}

    /// <summary>
    /// Both callbacks start as empty delegates, so PointerEnter and PointerExit work when no
    /// handler is attached.
    /// </summary>
    public System.Action OnPointerEnter = delegate { };
    public System.Action OnPointerExit = delegate { };

    public void PointerEnter()
    {
        OnPointerEnter();
    }

    public void PointerExit()
    {
        OnPointerExit();
    }
}
