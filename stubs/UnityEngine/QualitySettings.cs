// Stand-in for UnityEngine.QualitySettings, SystemInfo and their enums (Unity engine): settings are held, nothing is rendered.
using System;

namespace UnityEngine
{
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High }
    public enum AnisotropicFiltering { Disable, Enable }

    public static partial class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }

        /// <summary>There are no preset levels: the caller sets each value itself.</summary>
        public static void SetQualityLevel(int index) { }
    }

    public static partial class SystemInfo
    {
        /// <summary>This machine's memory in megabytes.</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
