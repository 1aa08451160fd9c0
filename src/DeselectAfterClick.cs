/*
 * Clears the `EventSystem` selection after a click and when the pointer leaves, so the button does
 * not stay highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeselectAfterClick : MonoBehaviour, IPointerExitHandler {

	EventSystem myEventSystem;

	private void Start(){
		// This requires a scene object named exactly "EventSystem".
		myEventSystem = GameObject.Find ("EventSystem").GetComponent<EventSystem> ();

		Button button = GetComponent<Button> ();

		if (button != null) {
			button.onClick.AddListener (DeselectControl);
		}
	}

	/// <summary>
	/// `OnMouseExit` covers collider-based objects, while `OnPointerExit` covers UI raycasts. Both
	/// clear the selection.
	/// </summary>
	private void OnMouseExit (){
		DeselectControl ();
	}

	private void DeselectControl (){
		myEventSystem.SetSelectedGameObject (null);
	}

	void OnDestroy(){
		myEventSystem = null;

		Button button = GetComponent<Button> ();

		if (button != null) {
			button.onClick.RemoveListener (DeselectControl);
		}
	}

	public void OnPointerExit (PointerEventData eventData){
		DeselectControl ();
	}
}
