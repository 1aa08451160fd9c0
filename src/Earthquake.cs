/*
 * Shakes a transform by lerping its local position from a rest position, captured on enable,
 * toward a point offset by the intensity on x and y. The shake lasts for a set duration, or until
 * the component is disabled.
 */
using UnityEngine;

public class Earthquake : MonoBehaviour {
    public Transform CameraTransform = null;

    public float Duration = 0.0f;
    [SerializeField] private float intensity = .005f; //intensity of earthquake
    [SerializeField] private float speed = 1;
    [SerializeField] private float rateChange = 5; //rate of change to new destination (1 = smooth, >1 = faster, <1 = slower)
    
    float t_intensity = 0;
    float t_speed = 0;
    float t_rateChange = 0;
    /// <summary>
    /// This value stays 1 in this class, so FromDir returns 1 and the offset is positive on both
    /// axes.
    /// </summary>
    int t_rndDir = 1;

    Vector3 newPosition;
    Vector3 oldPosition;

    private void OnEnable(){
        if (CameraTransform == null)
            CameraTransform = this.transform;
        
        // The rest position is read on every enable, so each shake starts from wherever the
        // transform is at that moment.
        oldPosition = CameraTransform.localPosition;
        if (intensity != 0)
            t_intensity = intensity;
        else
            t_intensity = .005f;
        if (speed != 0)
            t_speed = speed;
        else
            t_speed = 1f;
        if (rateChange != 0)
            t_rateChange = rateChange;
        else
            t_rateChange = 5f;
    }

    private int FromDir(int dir) {
        return dir == 0 ? -1 : 1;
    }
    /// <summary>
    /// Each frame lerps from the rest position, not the current one. For example, intensity 0.005,
    /// speed 1, rate 5 and a 0.02 s frame give t = 0.1 and an offset of 0.0005, and z is pulled
    /// toward 0.
    /// </summary>
    void ShiftCameraAround (float i) {
        Vector3 n = new Vector3(FromDir(t_rndDir) * t_intensity + oldPosition.x, FromDir(t_rndDir) * t_intensity + oldPosition.y, 0);
        
        Vector3 fd = Vector3.Lerp (oldPosition, n, t_speed * i);
        CameraTransform.localPosition = fd;
    }
    
    void Update () {
        // A Duration of 0 means no countdown, so the shake runs until something disables the
        // component.
        if (Duration > 0)
        {
            Duration -= Time.deltaTime;
            if (Duration <= 0f)
            {
                Duration = 0;
                this.enabled = false;
            }
        }
        ShiftCameraAround (Time.deltaTime * t_rateChange);
    }
}
