/*
 * Keeps a ButtonWithTooltip's Interactable flag in step with its inner icon, which gets the
 * disabled material while the button is off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;


public class InteractableSwitcher : MonoBehaviour
{
  [SerializeField]
  private Image innerIcon;
  [SerializeField]
  private Material disabledMaterial;
  private ButtonWithTooltip button;


  private void Start() {
    // The button is fetched in Start, so Interactable fails if used before Start has run.
    button = GetComponent<ButtonWithTooltip>();
  }

  public bool Interactable{
    get{
      return button.Interactable;
    }

    set{
      button.Interactable = value;
      innerIcon.material = value? null: disabledMaterial;
    }
  }
}
