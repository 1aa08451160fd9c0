// Stand-in for DigitalRuby.RainMaker.RainScript2D (RainMaker asset): holds the rain's intensity and camera; no rain is drawn.
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    public partial class RainScript2D : MonoBehaviour
    {
        public Camera Camera;

        public float RainIntensity;
    }
}
