/*
 * Hides both tutorial panels whenever the object is enabled; each Show method then reveals one of
 * them.
 */
using UnityEngine;

public class TutorialModeController : MonoBehaviour {
	public GameObject TutorialConfirm;
	public GameObject TutorialHardMode;

	protected void OnEnable()
	{
		TutorialConfirm.SetActive(false);
		TutorialHardMode.SetActive(false);
	}

	public void ShowConfrimDialog()
	{
		TutorialConfirm.SetActive(true);
	}

	public void ShowHardModeDialog()
	{
		TutorialHardMode.SetActive(true);
	}
}
