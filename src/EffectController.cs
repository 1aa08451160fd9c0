/*
 * Runs the weather effects: an earthquake shake with its looping sound, 2D rain with a
 * screen-darkening image, and a sandstorm particle system with its own sound. Callers first attach
 * the rain and the earthquake to cameras, then set levels. Rain intensity and sound volumes change
 * gradually in coroutines that step once per frame, while sandstorm emission changes at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.RainMaker;

public class EffectController : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem Sandstorm;
	[SerializeField]
	private RainScript2D Rain;
	public float Speed = 1f;

	public AudioSource sandstormSource;
	public AudioSource earthquakeSource;
	public Earthquake earthquakeScript;

	/// <summary>
	/// Assigned in SetRainCamera, which must run before SetRain.
	/// </summary>
	private Image _rainDarkerer;

	public static EffectController Instance;

	private void Awake()
	{
		Instance = this;
	}

	public void SetEarthquakeCamera(Transform camTransform) {
		earthquakeScript.CameraTransform = camTransform;
	}

	public void RunEarthquake(float duration) {
		earthquakeScript.Duration = duration;
		// A zero or negative duration disables the shake and fades the sound out.
		earthquakeScript.enabled = duration > 0f;
		StartCoroutine (SetEarthquakeSound(duration > 0f ? GlobalState.Instance.SoundsVolume : 0f));
	}

	public void SetRainCamera(Camera cam)
	{
		Rain.Camera = cam;
		Rain.transform.SetParent(cam.transform);
		Rain.transform.localPosition = new Vector3(0, 0, 100);
		Rain.transform.localRotation = Quaternion.identity;
		// The darkener is the first Image found under the camera's parent, and it stays hidden
		// until rain starts.
		_rainDarkerer = cam.transform.parent.GetComponentInChildren<Image>();
		_rainDarkerer.enabled = false;
	}

	public void SetRain(float value)
	{
		StartCoroutine(SetRainCoroutine(value));
	}

	public void SetSandstorm(float value)
	{
		// The input is scaled to particles per second; for example, 0.4 gives 10.
		SetSandstormEmission(value * SandstormMax);
	}

	private IEnumerator SetRainCoroutine(float val)
	{
		_rainDarkerer.enabled = true;
		Color darkererColor = _rainDarkerer.color;
		// MoveTowards lands exactly on a target within 0..1, which ends the loop; the clamps below
		// keep intensity within 0..1.
		while (Rain.RainIntensity != val && Rain.RainIntensity >= 0 && Rain.RainIntensity <= 1)
		{
			// Intensity moves at Speed units per second, and the darkener alpha follows it from 0
			// to 0.2; for example, intensity 0.5 gives alpha 0.1.
			Rain.RainIntensity = Mathf.MoveTowards(Rain.RainIntensity, val, Speed * Time.deltaTime);
			darkererColor.a = Mathf.Lerp(0.0f, 0.2f, Rain.RainIntensity);
			_rainDarkerer.color = darkererColor;
			if (Rain.RainIntensity > 1f) Rain.RainIntensity = 1f;
			if (Rain.RainIntensity < 0f) Rain.RainIntensity = 0f;
			yield return null;
		}

		// After the fade, the darkening stays on only for rain heavier than 0.5.
		_rainDarkerer.enabled = (val > 0.5f);
	}

	public static void StopEarthquakeSound() {
		if (Instance != null)
			Instance.StartCoroutine (Instance.SetEarthquakeSound (0f));
	}

	private IEnumerator SetEarthquakeSound(float value) {
		if (value > 0) {
			earthquakeSource.Play ();
			// Playback restarts from silence so the loop below fades it in.
			earthquakeSource.volume = 0;
		}
		while (value != earthquakeSource.volume) {
			yield return null;

			var delta = value - earthquakeSource.volume;
			// Volume moves one unit per second toward the target and is clamped between 0 and the
			// global sound volume.
			earthquakeSource.volume += Mathf.Sign (delta) * Time.deltaTime;
			if (earthquakeSource.volume < 0)
				earthquakeSource.volume = 0;
            
			if (earthquakeSource.volume > GlobalState.Instance.SoundsVolume)
				earthquakeSource.volume = GlobalState.Instance.SoundsVolume;
		}

		// Only a fade to zero pauses the source; a fade up leaves it playing.
		if (value == 0) {
			earthquakeSource.Pause ();
			earthquakeSource.volume = GlobalState.Instance.SoundsVolume;
		}
        
		yield return null;
	}
	
	private IEnumerator SetSandstormSound(float value) {
		if (value > 0) {
			sandstormSource.Play ();
			sandstormSource.volume = 0;
		}
		// Unlike the earthquake fade, this loop stops within 0.01 of the target rather than on
		// exact equality.
		while (Mathf.Abs(value - sandstormSource.volume) > 0.01f) {

			var delta = value - sandstormSource.volume;
            
			float volume = sandstormSource.volume + Mathf.Sign (delta) * Time.deltaTime;
            
			sandstormSource.volume = Mathf.Clamp (volume, 0f, GlobalState.Instance.SoundsVolume);
			yield return null;
		}

		if (Mathf.Approximately(value, 0)) {
			sandstormSource.Pause ();
			sandstormSource.volume = GlobalState.Instance.SoundsVolume;
		}
        
		yield return null;
	}

	private float SandstormMax = 25f;
	private void SetSandstormEmission(float r)
	{
		// The fade is started by name so that this name-based StopCoroutine can cancel a fade
		// still in progress. The new fade targets 20% of the global volume, or 0.
		StopCoroutine("SetSandstormSound");
		StartCoroutine("SetSandstormSound", r>0?0.2f*GlobalState.Instance.SoundsVolume:0.0f);
		var amount = Mathf.Clamp(r, 0, SandstormMax);
		var em = Sandstorm.emission;
		em.enabled = true;
		// Emission and rendering are switched on even for 0; a rate of 0 then emits no new
		// particles.
		Sandstorm.GetComponent<Renderer>().enabled = true;
		Sandstorm.Play();
		var rate = em.rateOverTime;
		rate.mode = ParticleSystemCurveMode.Constant;
		rate.constantMin = amount;
		rate.constantMax = amount;
		em.rateOverTime = rate;
	}

	
}
