/*
 * Lazily wires the EffectController singleton to the weather camera and the 3D map camera, then
 * forwards each effect call to it.
 */
using System.Linq;
using UnityEngine;

public class EffectProxy
{
	private EffectController _effectController;
	
	private void Initialize()
	{
		if (_effectController != null)
			return;

		// Cached before the camera lookups, so the lookups run only on the first call that finds
		// Instance.
		_effectController = EffectController.Instance;

		// Camera setup
		GameObject weatherObject = GameObject.FindGameObjectWithTag("WeatherEffects");
		if (weatherObject == null)
		{
			Debug.LogError("Weather effect object not found.");
			return;
		}

		Camera cam = weatherObject.GetComponent<Camera>();
		if (cam == null)
		{
			Debug.LogError("Weather camera not found.");
			return;
		}

		GameObject actionGameObject =
			GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(x => x.layer == LayerMask.NameToLayer("3D"));
		if (actionGameObject == null)
		{
			Debug.LogError("Map camera not found.");
			return;
		}

		_effectController.SetRainCamera(cam);
		_effectController.SetEarthquakeCamera(actionGameObject.GetComponent<Transform>());
	}

	public void RunEarthquake(float duration)
	{
		Initialize();
		
		_effectController.RunEarthquake(duration);
	}

	public void SetRain(float value)
	{
		Initialize();
		
		_effectController.SetRain(value);
	}

	public void SetSandstorm(float value)
	{
		Initialize();
		
		_effectController.SetSandstorm(value);
	}
}
