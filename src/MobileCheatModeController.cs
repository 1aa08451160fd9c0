/*
 * Holding a press for at least 3 seconds unlocks cheat mode; from then on every release, however
 * short, steps the cheat panel index through 1, 2, 3, 4, 0 and hands it to the CheatController
 * singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MobileCheatModeController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private CheatController _cheatController;

	private const int CheatsCount = 4;

	private int _cheatIndex;

	private bool _cheatEnabled;

	/// <summary>
	/// Time of the latest press, used on release to measure how long the press lasted.
	/// </summary>
	private float _clickedAt;

	private void Start()
	{
		_cheatController = CheatController.Instance;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		_clickedAt = Time.time;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!_cheatEnabled)
		{
			if (Time.time - _clickedAt < 3f)
			{
				return;
			}
			_cheatEnabled = true;
		}
		_cheatIndex++;
		if (_cheatIndex > 4)
		{
			_cheatIndex = 0;
		}
		_cheatController.ButtonsController.CheatPanelIndex = _cheatIndex;
	}
}
