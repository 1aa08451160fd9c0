/*
 * Adds a button click sound that plays through the shared `SoundController`, when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickSound : MonoBehaviour {

	public AudioClip AudioClip;

	private Button _button;

	protected void Start () {
		_button = GetComponent<Button>();

		// Removing before adding keeps `Start` from registering the handler twice.
		_button.onClick.RemoveListener(PlaySound);
		_button.onClick.AddListener(PlaySound);
	}

	public void Apply(){
		if (_button == null) {
			_button = GetComponent<Button>();
		}

		_button.onClick.AddListener(PlaySound);
	}

	private void PlaySound(){
		if (SoundController.Instance != null) {
			SoundController.Instance.PlayButton(AudioClip);
		}
	}
}
