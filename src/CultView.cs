/*
 * Displays one cult as a clickable image whose tint and material follow its availability, and
 * builds a tooltip for it when it is selected. Click hands the view to CultController.Select.
 * OnSelected then fills the tooltip from the context's name, availability, nonzero prices,
 * description, bonus text and tech requirement. It also starts a coroutine that places the tooltip
 * beside the image, waits one frame, and flips the tooltip to the other side if a corner ends up
 * off screen. UpdateState picks the image tint from the same context flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text;

public class CultView : ContextView<CultContext>
{
	public Image Image;
	public Outline Outline;
	public Material LockedMaterial;
	public TooltipView Tooltip;

	public RectTransform TooltipRectTransform;
	public VerticalLayoutGroup TooltipLayout;

	public CanvasScaler RootCanvasScaler;
		
	public Canvas Canvas;
	public CultController CultController;
	public Animator WorshipAnim;
		
	RectTransform _rectTransform;
	RectTransform _tooltipRectTransform;

	public static Color SelectedColor = Color.white;
	public static Color NormalColor = new Color32(224, 224, 224, 255);	
	public static Color NotEnoughResourcesColor = new Color32(116, 116, 116, 255);
	public static Color LockedColor = new Color32(0, 0, 0, 255);

	/// <summary>
	/// Cached so the coroutine yields one shared WaitForEndOfFrame instead of allocating a new one
	/// on every selection.
	/// </summary>
	WaitForEndOfFrame _eof = new WaitForEndOfFrame();

	void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
	}

	public void Deselect()
	{
		Tooltip.HideImmediately();
		Outline.enabled = false;
	}

	public void OnSelected()
	{
		StringBuilder sb = new StringBuilder();

		sb.AppendFormat("<color=blue>{0}</color>\n", LocalizationManager.Get(GetContext().Name));

		if (GetContext().Available && (GetContext().IsEnoughResources || GetContext().IsZeroPriceEnabled))
		{
			sb.AppendLine(LocalizationManager.Get(GetContext().IsBlessingActive ? "ui_cult_blessing_active" : "ui_cult_available"));
		}
		else
		{
			sb.AppendLine(LocalizationManager.Get("ui_cult_not_available"));
		}

		// Despite its name, this becomes true once the first nonzero price is written; it decides
		// both whether the prices label is added and whether a trailing newline follows.
		bool first = false;
		foreach (var kvp in GetContext().Prices)
		{
			if (kvp.Value == 0)
				continue;

			if (!first)
			{
				sb.Append(LocalizationManager.Get("ui_cult_prices"));
				first = true;
			}

			var iconId = GameContext.Current.ResourcesContext[kvp.Key].IconId;

			if (GetContext().IsZeroPriceEnabled)
			{
				sb.AppendFormat(" {0} <icon={1}/>", 0, iconId);
			} else
			{
				// The discount's additive modifier is applied, the result is clamped to at least 1
				// and multiplied by the multiplicative modifier, then passed with 10 to
				// UnsignedToFloor; for example, base 5 with modifiers -10 and 2 gives Max(1, -5) =
				// 1, so 2 goes to the rounding call.
				var price = MathUtility.UnsignedToFloor((Mathf.Max(1.0f, kvp.Value + GetContext().WorshipDiscount.AddModifier)) * GetContext().WorshipDiscount.MultiplyModifier, 10);

				// A price the player cannot pay is wrapped in red color tags below.
				var cost = (GameContext.Current.ResourcesContext[kvp.Key].Count >= price);


				if (cost)
				{
					sb.AppendFormat(" {0} <icon={1}/>", price, iconId);
				}
				else
				{
					sb.AppendFormat(" <color=red>{0}</color> <icon={1}/>", price, iconId);
				}
			}
		}

		if (first)
			sb.AppendLine();

		sb.AppendLine(LocalizationManager.Get(GetContext().ShortDescription));

		sb.Append(Global.GetCultBonusText(GetContext().ID));

		if (!GetContext().Available)
		{
			// The requirement line is skipped for osiris once its required tech is explored, or
			// whenever HonorPerTurnLimit is set; UpdateState runs the same test to choose the
			// dimmed tint instead of the locked look.
			bool txa = GetContext().ID == "osiris" && GetContext().RequiredTechExplored;
			txa = txa || GetContext().HonorPerTurnLimit;

			if (!txa)
			{
				sb.AppendLine();
				sb.Append(LocalizationManager.Get("ui_cult_requirements", GameContext.Current.Techs[GetContext().Requirement].Name));
			}
		}

		Tooltip.text = sb.ToString();

		StartCoroutine(FitTooltipToScreen());
	}

	IEnumerator FitTooltipToScreen()
	{
		// Sorting is overridden only on the first pass, which puts the tooltip canvas on the
		// Dialogs layer at order 202; later selections keep those settings.
		if (!Tooltip.CanvasCache.overrideSorting)
		{
			Tooltip.gameObject.SetActive(true);

			Tooltip.CanvasCache.overrideSorting = true;
			Tooltip.CanvasCache.sortingOrder = 202;
			Tooltip.CanvasCache.sortingLayerID = SortingLayer.NameToID("Dialogs");
		}

		// The tooltip is first placed one image width left of this view's origin, converted to
		// world space; then, in its own local space, it is set to y -180 and moved right by 1.5
		// image widths with a lower-left pivot.
		Vector3 tooltipPosition = Vector3.zero;
		tooltipPosition.x -= _rectTransform.rect.width;
		tooltipPosition = _rectTransform.TransformPoint(tooltipPosition);
		Tooltip.transform.position = tooltipPosition;

		Vector3 pos = Tooltip.transform.localPosition;
		pos.y = -180;
		TooltipRectTransform.pivot = new Vector2(0, 0);
		Tooltip.ChangeChildAligmen(TextAnchor.LowerLeft);
		pos.x += _rectTransform.rect.width * 1.5f;
		Tooltip.transform.localPosition = pos;

		Tooltip.gameObject.SetActive(true);
		// Alpha is zeroed so the tooltip can be laid out and measured for a frame without being
		// seen.
		Tooltip.Fade.SetAlpha(0);

		// Waits until the end of the frame so that layout has updated before the corners are
		// checked.
		yield return _eof;

		// A non-negative index means some corner lies off screen; the tooltip then uses a
		// lower-right pivot and shifts left by one image width, so it opens toward the other side.
		int corner = Tooltip.GetNotVisibleCornerIndex();

		if (corner > -1)
		{
			TooltipRectTransform.pivot = new Vector2(1, 0);
			Tooltip.ChangeChildAligmen(TextAnchor.LowerRight);
			pos.x -= _rectTransform.rect.width;
		}

		Tooltip.transform.localPosition = pos;

		Tooltip.ShowImmediately();

		Outline.enabled = true;
	}

	/// <summary>
	/// Each refresh resets the tint to normal and clears the material, then applies at most one
	/// override in this order: an unavailable cult is dimmed or locked, a cult that cannot be paid
	/// for or is under blessing is dimmed, and only otherwise does the selected cult turn white.
	/// </summary>
	protected override void UpdateState()
	{
		Image.sprite = CultIconProvider.GetIcon(GetContext().ImageId);
		Image.SetNativeSize();

		Image.color = NormalColor;
		Image.material = null;

		if (!GetContext().Available)
		{
			bool txa = GetContext().ID == "osiris" && GetContext().RequiredTechExplored;
			txa = txa || GetContext().HonorPerTurnLimit;

			if (txa)
			{
				Image.color = NotEnoughResourcesColor;
			}
			else
			{
				Image.color = LockedColor;
				Image.material = LockedMaterial;
			}
			
		}
		else if (!GetContext().IsEnoughResources && !GetContext().IsZeroPriceEnabled || GetContext().IsBlessingActive && GetContext().ID != "seth")
		{
			// Because && binds tighter than ||, this branch is reached either when resources are
			// short and zero price is off, or when a blessing is active on any cult except seth.
			Image.color = NotEnoughResourcesColor;
		}
		else if (GetContext() == CultController.SelectedCult)
		{
			Image.color = SelectedColor;
		}
	}

	/// <summary>
	/// The controller receives this view before OnSelected builds the tooltip and before MarkDirty
	/// is called.
	/// </summary>
	public void Click()
	{
		CultController.Select(this);
		OnSelected();
		MarkDirty();
	}

	public void PlayWorshipAnimation()
	{
		WorshipAnim.SetTrigger("Activated");
	}
}
