/*
 * Shows the tooltip while the mouse is over this object and hides it on exit.
 */
using UnityEngine;

public class CurrentBuildingDescription : MonoBehaviour
{
  public TooltipView tooltip;

  private void OnMouseEnter (){
    tooltip.ShowImmediately();
  }
  private void OnMouseExit() {
    tooltip.HideImmediately();
  }
}
