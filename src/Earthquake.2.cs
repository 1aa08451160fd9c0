/*
 * Shakes a transform by jumping its local position to random offsets around the position saved in
 * OnEnable, once every Interval seconds, while Duration counts down. When Duration runs out, the
 * transform is put back, the earthquake sound is stopped and the component disables itself.
 * Duration is used up rather than reset, so enabling the component again without setting a new
 * Duration stops the shake on the first frame.
 */
using UnityEngine;

public class Earthquake : MonoBehaviour {

    public Transform CameraTransform;

    public float Duration = 3f;
    public float Amplitude  = 0.7f;
    public float DecreaseFactor = 1f;

    public float Interval = 0.2f;

    private float _elapsedTime;
    private Vector3 _originalPos;

    protected void Awake() {
        if (CameraTransform == null) {
            // Falls back to this object's own transform when none is assigned.
            CameraTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    protected void OnEnable() {
        _originalPos = CameraTransform.localPosition;
        _elapsedTime = 0f;
    }

    protected void Update() {
        if (Duration > 0) {

            _elapsedTime += Time.deltaTime;
            if (_elapsedTime > Interval) {
                // The offset is taken from the saved position, so offsets never add up, and each
                // one is at most Amplitude long.
                CameraTransform.localPosition = _originalPos + Random.insideUnitSphere * Amplitude;
                _elapsedTime = 0f;
            }
            // DecreaseFactor scales how fast the shake ends. With Duration 3 and a factor of 2, it
            // ends after about 1.5 seconds.
            Duration -= Time.deltaTime * DecreaseFactor;
        } else {
            Duration = 0f;
            CameraTransform.localPosition = _originalPos;

            EffectController.StopEarthquakeSound();
            enabled = false;
        }
    }
}
