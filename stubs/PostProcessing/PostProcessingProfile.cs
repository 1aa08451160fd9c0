// Stand-in for UnityEngine.PostProcessing (Post-Processing Stack v1): the profile and the models the game sets or names; nothing is rendered.
namespace UnityEngine.PostProcessing
{
    public partial class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
    }

    public partial class AntialiasingModel
    {
        /// <summary>
        /// The real enum also has Taa.
        /// </summary>
        public enum Method { Fxaa }

        /// <summary>
        /// The real enum also has Quality before ExtremeQuality, which is 4 there but 3 here.
        /// </summary>
        public enum FxaaPreset { ExtremePerformance, Performance, Default, ExtremeQuality }

        public struct FxaaSettings
        {
            public FxaaPreset preset;
        }

        public struct Settings
        {
            public Method method;
            public FxaaSettings fxaaSettings;
        }

        public bool enabled;
        public Settings settings;
    }

    public partial class AmbientOcclusionModel { public enum SampleCount { } }
    public partial class BuiltinDebugViewsModel { public enum Mode { } }
    public partial class ColorGradingModel { public enum Tonemapper { } public enum ColorWheelMode { } }
    public partial class DepthOfFieldModel { public enum KernelSize { } }
    public partial class EyeAdaptationModel { public enum EyeAdaptationType { } }
    public partial class ScreenSpaceReflectionModel { public enum SSRResolution { } public enum SSRReflectionBlendType { } }
    public partial class VignetteModel { public enum Mode { } }
}
