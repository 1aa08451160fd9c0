/*
 * Runs the drag-a-worker tutorial. StartTutorial(true) locks camera movement, sets the hint text
 * and starts a polling loop. While a card is being dragged, the loop hides the hint; otherwise,
 * every 0.2 s, it shows the hint only while the start cell has no workers. StartTutorial(false)
 * unlocks the camera and ends the loop at its next check.
 */
using UnityEngine;
using System.Collections;

public class TutorialDragWorkerController : MonoBehaviour {
	public GameObject TutorialDragWorkerRoot;
	public RectTransform WorkerCardDragTarget;
	public TooltipView Tooltip;
	public static TutorialDragWorkerController Instance;

	private bool _tutorialActive;
	private CellContext _tutorialCell;
	private WaitForSeconds _delay;
	private float _timeElapsed;

	private void Awake ()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		// Clears the camera lock on every enable, so a lock left from an earlier run does not
		// carry over.
		CameraScripts.CameraMoveLocked = false;
	}
	
	public void StartTutorial(bool start)
	{
		CameraScripts.CameraMoveLocked = start;
		TutorialDragWorkerRoot.SetActive(start);
		_tutorialActive = start;

		if (start)
		{
			Tooltip.text = LocalizationManager.Get("tutorial_place_drag_worker");
			_delay = new WaitForSeconds(0.2f);			
			_tutorialCell = GameContext.Current.City.Cells[Global.StartCell];
			StartCoroutine(StateUpdate ());
		}
	}

	private void ShowTutorial(bool show)
	{
		TutorialDragWorkerRoot.SetActive(show);	
	}

	private IEnumerator StateUpdate()
	{
		while (_tutorialActive)
		{
			if (CardController.Instance.StartMove)
			{
				ShowTutorial(false);
				yield return null;
				continue;
			}

			yield return _delay;
			ShowTutorial(_tutorialCell.WorkersCount == 0);
			yield return null;
		}
	}
}
