/*
 * Shows a tooltip while the mouse hovers, and lets callers lock it open so that leaving the object
 * cannot hide it until it is unlocked.
 */
using UnityEngine;

public class TooltipAffector : MonoBehaviour
{
	public TooltipView Tooltip;
	private bool tooltipLoked;

	/// <summary>
	/// Blocks only hover showing; leaving the object still hides an unlocked tooltip.
	/// </summary>
	public bool Enabled = true;

	public void SetLocked()
	{
		if (tooltipLoked)
			return;

		tooltipLoked = true;
		this.Tooltip.ShowImmediately();
	}

	public void SetUnlocked()
	{
		if (!tooltipLoked)
			return;

		tooltipLoked = false;
		this.Tooltip.HideImmediately();
	}

	void OnMouseEnter()
	{
		if (!this.tooltipLoked && Enabled)
		{
			this.Tooltip.ShowImmediately();
		}
	}

	void OnMouseExit()
	{
		if (!this.tooltipLoked)
		{
			this.Tooltip.HideImmediately();
		}
	}

}
