using UnityEngine;

namespace Assets.Utils
{
    /// <summary>
    /// The layer of map tooltips, drawn by its own camera: it is switched off while a dialog is
    /// shown, and its camera is turned off when the interface is hidden for screenshots.
    /// </summary>
    public class MapTooltipLayerSwitcher : MonoBehaviour
    {
        public static MapTooltipLayerSwitcher Instance;

        public Canvas TooltipLayer;
        public Camera TooltipCamera;

        private void Awake() => Instance = this;

        public void SwitchLayer(bool on) => TooltipLayer.enabled = on;

        public void TurnOffCamera(bool off) => TooltipCamera.enabled = !off;
    }
}
