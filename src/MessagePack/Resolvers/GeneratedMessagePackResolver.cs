/*
 * Maps a fixed set of enum, array, list and object types to MessagePack formatters, and serves
 * them through an IFormatterResolver that falls back to StandardResolver for any other type. A
 * request for T goes from GeneratedResolver.GetFormatter<T> to the per-type FormatterCache<T>.
 * That cache's static field is filled once by asking GeneratedResolverGetFormatterHelper for an
 * object. The helper looks T up in a Type-to-integer table and switches on that integer to
 * construct the matching formatter, so every number must agree between the table and the switch.
 * The enum formatters below store a value as its Int32 number and read it back with a plain cast.
 */
using System;
using MessagePack;

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    /// <summary>
    /// The resolver over GeneratedResolverGetFormatterHelper. A type the helper has no formatter
    /// for (string, int, float, ...) is left to the standard resolver.
    /// </summary>
    public class GeneratedResolver : global::MessagePack.IFormatterResolver
    {
        /// <summary>
        /// Shared resolver to pass to serialization calls. The class holds no per-instance state
        /// and its cache lives in static fields, so any instance hands out the same formatter
        /// objects.
        /// </summary>
        public static readonly global::MessagePack.IFormatterResolver Instance = new GeneratedResolver();

        /// <summary>
        /// Resolves by reading the cached field of FormatterCache&lt;T&gt;. The table lookup and
        /// any fallback happen only the first time a given T is asked for; later calls return that
        /// same formatter object without touching the dictionary.
        /// </summary>
        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.formatter;
        }

        /// <summary>
        /// Holder whose static field is set once per closed type T, when the runtime first runs its
        /// type initializer. The runtime runs that initializer once even when several threads ask
        /// at the same time, so no lock is needed here.
        /// </summary>
        static class FormatterCache<T>
        {
            /// <summary>
            /// The helper returns an object or null. Casting null to the formatter interface stays
            /// null, so ?? then hands T to StandardResolver. If a table entry ever produced a
            /// formatter for a different type, this cast would throw while initializing the cache
            /// for T, and every later GetFormatter&lt;T&gt; call for that T would fail too.
            /// </summary>
            public static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> formatter =
                (global::MessagePack.Formatters.IMessagePackFormatter<T>)GeneratedResolverGetFormatterHelper.GetFormatter(typeof(T))
                ?? StandardResolver.Instance.GetFormatter<T>();
        }
    }

    /// <summary>
    /// Type-to-formatter factory behind the resolver. It caches nothing itself: each call
    /// constructs a new formatter, and reuse is left to FormatterCache&lt;T&gt;.
    /// </summary>
    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// Maps a Type to the integer case label used by GetFormatter's switch. Filled once in the
        /// static constructor and only read afterwards, so concurrent TryGetValue calls never race
        /// with a writer.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        /// <summary>
        /// Runs before the first call to GetFormatter. The collection initializer adds entries with
        /// Dictionary.Add, so listing the same Type twice throws here and leaves the helper
        /// unusable for the rest of the process.
        /// </summary>
        static GeneratedResolverGetFormatterHelper()
        {
            // The capacity argument equals the 82 entries, keys 0 through 81, so the dictionary is
            // sized up front. When adding a type, give it the next unused number and add a case
            // with the same number below. For example, typeof(int[,]) maps to 3, and case 3 builds
            // TwoDimentionalArrayFormatter<int>.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(82)
            {
                {typeof(float[,,]), 0 },
                {typeof(float[,]), 1 },
                {typeof(global::System.Collections.Generic.List<global::TreeInfo>), 2 },
                {typeof(int[,]), 3 },
                {typeof(global::System.Collections.Generic.List<int[,]>), 4 },
                {typeof(global::TerrainInfo[]), 5 },
                {typeof(global::eOrientationMode), 6 },
                {typeof(global::eEndPointsMode), 7 },
                {typeof(global::eWrapMode), 8 },
                {typeof(global::Events.RandomCriminals.RobberedItemType), 9 },
                {typeof(global::Events.WarEvent.Requrements), 10 },
                {typeof(global::Spine.Unity.Examples.SpineBeginnerBodyState), 11 },
                {typeof(global::CombatResult), 12 },
                {typeof(global::AutosaveFreq), 13 },
                {typeof(global::SocietyControlType), 14 },
                {typeof(global::SocietyController.BreakUnionReason), 15 },
                {typeof(global::EventSoundType), 16 },
                {typeof(global::StartBonusController.MenuState), 17 },
                {typeof(global::WonderParamGroup), 18 },
                {typeof(global::CultNameContext), 19 },
                {typeof(global::EventState), 20 },
                {typeof(global::ImprovementModifiersType), 21 },
                {typeof(global::RaidFrequencyType), 22 },
                {typeof(global::GameScale), 23 },
                {typeof(global::MapObjectView.BlendMode), 24 },
                {typeof(global::UnityEngine.PostProcessing.AmbientOcclusionModel.SampleCount), 25 },
                {typeof(global::UnityEngine.PostProcessing.AntialiasingModel.Method), 26 },
                {typeof(global::UnityEngine.PostProcessing.AntialiasingModel.FxaaPreset), 27 },
                {typeof(global::UnityEngine.PostProcessing.BuiltinDebugViewsModel.Mode), 28 },
                {typeof(global::UnityEngine.PostProcessing.ColorGradingModel.Tonemapper), 29 },
                {typeof(global::UnityEngine.PostProcessing.ColorGradingModel.ColorWheelMode), 30 },
                {typeof(global::UnityEngine.PostProcessing.DepthOfFieldModel.KernelSize), 31 },
                {typeof(global::UnityEngine.PostProcessing.EyeAdaptationModel.EyeAdaptationType), 32 },
                {typeof(global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRResolution), 33 },
                {typeof(global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRReflectionBlendType), 34 },
                {typeof(global::UnityEngine.PostProcessing.VignetteModel.Mode), 35 },
                {typeof(global::QuestionDifficulty), 36 },
                {typeof(global::MessagePack.MessagePackType), 37 },
                {typeof(global::UnityEngine.Analytics.Experimental.AcquisitionSource), 38 },
                {typeof(global::UnityEngine.Analytics.Experimental.AcquisitionType), 39 },
                {typeof(global::UnityEngine.Analytics.Experimental.AdvertisingNetwork), 40 },
                {typeof(global::UnityEngine.Analytics.Experimental.AuthorizationNetwork), 41 },
                {typeof(global::UnityEngine.Analytics.Experimental.ScreenName), 42 },
                {typeof(global::UnityEngine.Analytics.Experimental.ShareType), 43 },
                {typeof(global::UnityEngine.Analytics.Experimental.SocialNetwork), 44 },
                {typeof(global::UnityEngine.Analytics.Experimental.StoreType), 45 },
                {typeof(global::UnityEngine.Analytics.Experimental.Tracker.AnalyticsEventParam.RequirementType), 46 },
                {typeof(global::UnityEngine.Analytics.Experimental.Tracker.ValueProperty.PropertyType), 47 },
                {typeof(global::UnityEngine.Analytics.Experimental.Tracker.TriggerBool), 48 },
                {typeof(global::UnityEngine.Analytics.Experimental.Tracker.TriggerLifecycleEvent), 49 },
                {typeof(global::UnityEngine.Analytics.Experimental.Tracker.TriggerOperator), 50 },
                {typeof(global::UnityEngine.Analytics.Experimental.Tracker.TriggerType), 51 },
                {typeof(global::Spine.MixPose), 52 },
                {typeof(global::Spine.MixDirection), 53 },
                {typeof(global::Spine.Format), 54 },
                {typeof(global::Spine.TextureFilter), 55 },
                {typeof(global::Spine.TextureWrap), 56 },
                {typeof(global::Spine.AttachmentType), 57 },
                {typeof(global::Spine.BlendMode), 58 },
                {typeof(global::Spine.TransformMode), 59 },
                {typeof(global::Spine.PositionMode), 60 },
                {typeof(global::Spine.SpacingMode), 61 },
                {typeof(global::Spine.RotateMode), 62 },
                {typeof(global::Spine.Unity.SkeletonAnimator.MecanimTranslator.MixMode), 63 },
                {typeof(global::Spine.Unity.SkeletonUtilityBone.Mode), 64 },
                {typeof(global::CharacteristicType), 65 },
                {typeof(global::TaskTimingPhase), 66 },
                {typeof(global::BindKey.KeyEvent), 67 },
                {typeof(global::SyteVo.ClipperLib.ClipType), 68 },
                {typeof(global::SyteVo.ClipperLib.PolyType), 69 },
                {typeof(global::SyteVo.ClipperLib.PolyFillType), 70 },
                {typeof(global::SyteVo.ClipperLib.JoinType), 71 },
                {typeof(global::SyteVo.ClipperLib.EndType), 72 },
                {typeof(global::SyteVo.PathQuality), 73 },
                {typeof(global::SyteVo.TessLib.WindingRule), 74 },
                {typeof(global::SyteVo.TessLib.ElementType), 75 },
                {typeof(global::SyteVo.TessLib.ContourOrientation), 76 },
                {typeof(global::ScreenshotTaker.Socials), 77 },
                {typeof(global::ScreenshotTaker.ShareType), 78 },
                {typeof(global::TreeInfo), 79 },
                {typeof(global::TerrainInfo), 80 },
                {typeof(global::MessagePackHelper), 81 },
            };
        }

        /// <summary>
        /// Returns null for a type absent from the table, which the resolver treats as no formatter
        /// found.
        /// </summary>
        internal static object GetFormatter(Type t)
        {
            int key;
            // The resolver passes typeof(T), so t is not null on that path; Dictionary.TryGetValue
            // would throw ArgumentNullException for a null key.
            if (!lookup.TryGetValue(t, out key)) return null;

            // Each case constructs the formatter for the type given that number in lookup. A
            // mismatched number would hand back a formatter for another type and make the
            // resolver's cast fail.
            switch (key)
            {
                // Cases 0 to 5 build the generic container formatters for multidimensional arrays,
                // two lists and one array, with the element type as the type argument. TreeInfo
                // and TerrainInfo, the element types of cases 2 and 5, have table entries 79 and
                // 80 of their own.
                case 0: return new global::MessagePack.Formatters.ThreeDimentionalArrayFormatter<float>();
                case 1: return new global::MessagePack.Formatters.TwoDimentionalArrayFormatter<float>();
                case 2: return new global::MessagePack.Formatters.ListFormatter<global::TreeInfo>();
                case 3: return new global::MessagePack.Formatters.TwoDimentionalArrayFormatter<int>();
                case 4: return new global::MessagePack.Formatters.ListFormatter<int[,]>();
                case 5: return new global::MessagePack.Formatters.ArrayFormatter<global::TerrainInfo>();
                // Cases 6 to 78 build formatters from the MessagePack.Formatters namespace tree.
                // Several share a short name, such as BlendModeFormatter in cases 24 and 58,
                // ModeFormatter in 28 and 64, and ShareTypeFormatter in 43 and 78, so the
                // namespace prefix decides which class is built.
                case 6: return new MessagePack.Formatters.eOrientationModeFormatter();
                case 7: return new MessagePack.Formatters.eEndPointsModeFormatter();
                case 8: return new MessagePack.Formatters.eWrapModeFormatter();
                case 9: return new MessagePack.Formatters.Events.RobberedItemTypeFormatter();
                case 10: return new MessagePack.Formatters.Events.RequrementsFormatter();
                case 11: return new MessagePack.Formatters.Spine.Unity.Examples.SpineBeginnerBodyStateFormatter();
                case 12: return new MessagePack.Formatters.CombatResultFormatter();
                case 13: return new MessagePack.Formatters.AutosaveFreqFormatter();
                case 14: return new MessagePack.Formatters.SocietyControlTypeFormatter();
                case 15: return new MessagePack.Formatters.BreakUnionReasonFormatter();
                case 16: return new MessagePack.Formatters.EventSoundTypeFormatter();
                case 17: return new MessagePack.Formatters.MenuStateFormatter();
                case 18: return new MessagePack.Formatters.WonderParamGroupFormatter();
                case 19: return new MessagePack.Formatters.CultNameContextFormatter();
                case 20: return new MessagePack.Formatters.EventStateFormatter();
                case 21: return new MessagePack.Formatters.ImprovementModifiersTypeFormatter();
                case 22: return new MessagePack.Formatters.RaidFrequencyTypeFormatter();
                case 23: return new MessagePack.Formatters.GameScaleFormatter();
                // Builds the formatter for MapObjectView.BlendMode declared later in this file,
                // not the one under the Spine namespace that case 58 uses.
                case 24: return new MessagePack.Formatters.BlendModeFormatter();
                case 25: return new MessagePack.Formatters.UnityEngine.PostProcessing.SampleCountFormatter();
                case 26: return new MessagePack.Formatters.UnityEngine.PostProcessing.MethodFormatter();
                case 27: return new MessagePack.Formatters.UnityEngine.PostProcessing.FxaaPresetFormatter();
                case 28: return new MessagePack.Formatters.UnityEngine.PostProcessing.ModeFormatter();
                case 29: return new MessagePack.Formatters.UnityEngine.PostProcessing.TonemapperFormatter();
                case 30: return new MessagePack.Formatters.UnityEngine.PostProcessing.ColorWheelModeFormatter();
                case 31: return new MessagePack.Formatters.UnityEngine.PostProcessing.KernelSizeFormatter();
                case 32: return new MessagePack.Formatters.UnityEngine.PostProcessing.EyeAdaptationTypeFormatter();
                case 33: return new MessagePack.Formatters.UnityEngine.PostProcessing.SSRResolutionFormatter();
                case 34: return new MessagePack.Formatters.UnityEngine.PostProcessing.SSRReflectionBlendTypeFormatter();
                case 35: return new MessagePack.Formatters.UnityEngine.PostProcessing.VignetteModeFormatter();
                case 36: return new MessagePack.Formatters.QuestionDifficultyFormatter();
                case 37: return new MessagePack.Formatters.MessagePackTypeFormatter();
                case 38: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.AcquisitionSourceFormatter();
                case 39: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.AcquisitionTypeFormatter();
                case 40: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.AdvertisingNetworkFormatter();
                case 41: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.AuthorizationNetworkFormatter();
                case 42: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.ScreenNameFormatter();
                case 43: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.ShareTypeFormatter();
                case 44: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.SocialNetworkFormatter();
                case 45: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.StoreTypeFormatter();
                case 46: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker.RequirementTypeFormatter();
                case 47: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker.PropertyTypeFormatter();
                case 48: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker.TriggerBoolFormatter();
                case 49: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker.TriggerLifecycleEventFormatter();
                case 50: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker.TriggerOperatorFormatter();
                case 51: return new MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker.TriggerTypeFormatter();
                case 52: return new MessagePack.Formatters.Spine.MixPoseFormatter();
                case 53: return new MessagePack.Formatters.Spine.MixDirectionFormatter();
                case 54: return new MessagePack.Formatters.Spine.FormatFormatter();
                case 55: return new MessagePack.Formatters.Spine.TextureFilterFormatter();
                case 56: return new MessagePack.Formatters.Spine.TextureWrapFormatter();
                case 57: return new MessagePack.Formatters.Spine.AttachmentTypeFormatter();
                case 58: return new MessagePack.Formatters.Spine.BlendModeFormatter();
                case 59: return new MessagePack.Formatters.Spine.TransformModeFormatter();
                case 60: return new MessagePack.Formatters.Spine.PositionModeFormatter();
                case 61: return new MessagePack.Formatters.Spine.SpacingModeFormatter();
                case 62: return new MessagePack.Formatters.Spine.RotateModeFormatter();
                case 63: return new MessagePack.Formatters.Spine.Unity.MixModeFormatter();
                case 64: return new MessagePack.Formatters.Spine.Unity.ModeFormatter();
                case 65: return new MessagePack.Formatters.CharacteristicTypeFormatter();
                case 66: return new MessagePack.Formatters.TaskTimingPhaseFormatter();
                case 67: return new MessagePack.Formatters.KeyEventFormatter();
                case 68: return new MessagePack.Formatters.SyteVo.ClipperLib.ClipTypeFormatter();
                case 69: return new MessagePack.Formatters.SyteVo.ClipperLib.PolyTypeFormatter();
                case 70: return new MessagePack.Formatters.SyteVo.ClipperLib.PolyFillTypeFormatter();
                case 71: return new MessagePack.Formatters.SyteVo.ClipperLib.JoinTypeFormatter();
                case 72: return new MessagePack.Formatters.SyteVo.ClipperLib.EndTypeFormatter();
                case 73: return new MessagePack.Formatters.SyteVo.PathQualityFormatter();
                case 74: return new MessagePack.Formatters.SyteVo.TessLib.WindingRuleFormatter();
                case 75: return new MessagePack.Formatters.SyteVo.TessLib.ElementTypeFormatter();
                case 76: return new MessagePack.Formatters.SyteVo.TessLib.ContourOrientationFormatter();
                case 77: return new MessagePack.Formatters.SocialsFormatter();
                // The unprefixed ShareTypeFormatter, declared later in this file, handles
                // ScreenshotTaker.ShareType; case 43 builds a different class under the analytics
                // namespace.
                case 78: return new MessagePack.Formatters.ShareTypeFormatter();
                // Cases 79 to 81 build formatters for three non-container types, including the
                // element types of cases 2 and 5.
                case 79: return new MessagePack.Formatters.TreeInfoFormatter();
                case 80: return new MessagePack.Formatters.TerrainInfoFormatter();
                case 81: return new MessagePack.Formatters.MessagePackHelperFormatter();
                // Not reached with the current table, since every number from 0 to 81 has a case.
                // A table entry added without a matching case would land here, and the resolver
                // would fall back to StandardResolver for that type.
                default: return null;
            }
        }
    }
}

#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 414

namespace MessagePack.Formatters
{
    /// <summary>
    /// Writes eOrientationMode as its underlying number and reads it back; case 6 of the helper's
    /// switch builds it. Member names never reach the bytes, so renumbering the enum's members
    /// changes what stored data means, while renaming them does not.
    /// </summary>
    public sealed class eOrientationModeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::eOrientationMode>
    {

        /// <summary>
        /// Holds no state, so the single instance the resolver caches can serve every call.
        /// </summary>
        public eOrientationModeFormatter()
        {
        }

        /// <summary>
        /// Converts the value to Int32 and writes it at offset. bytes is passed by ref so the
        /// writer may swap in a larger array. The returned count of written bytes is what the
        /// caller adds to offset before writing the next value.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::eOrientationMode value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        /// <summary>
        /// Reads one Int32 at offset and reports in readSize how many bytes it consumed. The cast
        /// does not check the number against the enum's members, so a number with no matching name
        /// comes back as an unnamed enum value rather than an error.
        /// </summary>
        public global::eOrientationMode Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (eOrientationMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Same Int32 encoding as eOrientationModeFormatter, here for eEndPointsMode; case 7 of the
    /// helper's switch builds it.
    /// </summary>
    public sealed class eEndPointsModeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::eEndPointsMode>
    {

        public eEndPointsModeFormatter()
        {
        }

        /// <summary>
        /// The formatterResolver argument is not used, since an enum number needs no nested
        /// formatter.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::eEndPointsMode value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::eEndPointsMode Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Both the value and readSize come from one ReadInt32 call, so the reported size
            // matches exactly what was decoded.
            return (eEndPointsMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for eWrapMode, built by case 8.
    /// </summary>
    public sealed class eWrapModeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::eWrapMode>
    {

        public eWrapModeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::eWrapMode value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // The cast to Int32 fixes the wire form as a plain integer, independent of the enum's
            // member names.
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::eWrapMode Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (eWrapMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for CombatResult, built by case 12.
    /// </summary>
    public sealed class CombatResultFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CombatResult>
    {

        public CombatResultFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::CombatResult value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::CombatResult Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Round trip: a member numbered 2 is written by WriteInt32 as the integer 2 and read
            // back here as (CombatResult)2.
            return (global::CombatResult)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for AutosaveFreq, built by case 13.
    /// </summary>
    public sealed class AutosaveFreqFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::AutosaveFreq>
    {

        public AutosaveFreqFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::AutosaveFreq value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::AutosaveFreq Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::AutosaveFreq)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for SocietyControlType, built by case 14.
    /// </summary>
    public sealed class SocietyControlTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SocietyControlType>
    {

        public SocietyControlTypeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SocietyControlType value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::SocietyControlType Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SocietyControlType)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Serializes the nested enum SocietyController.BreakUnionReason. The formatter's name drops
    /// the outer type, so it sits directly in MessagePack.Formatters; case 15 builds it.
    /// </summary>
    public sealed class BreakUnionReasonFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SocietyController.BreakUnionReason>
    {

        public BreakUnionReasonFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SocietyController.BreakUnionReason value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::SocietyController.BreakUnionReason Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SocietyController.BreakUnionReason)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for EventSoundType, built by case 16.
    /// </summary>
    public sealed class EventSoundTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::EventSoundType>
    {

        public EventSoundTypeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::EventSoundType value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::EventSoundType Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::EventSoundType)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Serializes the nested enum StartBonusController.MenuState under the short name
    /// MenuStateFormatter; case 17 builds it.
    /// </summary>
    public sealed class MenuStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::StartBonusController.MenuState>
    {

        public MenuStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::StartBonusController.MenuState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::StartBonusController.MenuState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::StartBonusController.MenuState)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for WonderParamGroup, built by case 18.
    /// </summary>
    public sealed class WonderParamGroupFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::WonderParamGroup>
    {

        public WonderParamGroupFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::WonderParamGroup value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::WonderParamGroup Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::WonderParamGroup)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for CultNameContext, built by case 19.
    /// </summary>
    public sealed class CultNameContextFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CultNameContext>
    {

        public CultNameContextFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::CultNameContext value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::CultNameContext Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::CultNameContext)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for EventState, built by case 20.
    /// </summary>
    public sealed class EventStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::EventState>
    {

        public EventStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::EventState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::EventState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::EventState)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for ImprovementModifiersType, built by case 21.
    /// </summary>
    public sealed class ImprovementModifiersTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ImprovementModifiersType>
    {

        public ImprovementModifiersTypeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ImprovementModifiersType value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::ImprovementModifiersType Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::ImprovementModifiersType)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for RaidFrequencyType, built by case 22.
    /// </summary>
    public sealed class RaidFrequencyTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::RaidFrequencyType>
    {

        public RaidFrequencyTypeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::RaidFrequencyType value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::RaidFrequencyType Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::RaidFrequencyType)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for GameScale, built by case 23.
    /// </summary>
    public sealed class GameScaleFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameScale>
    {

        public GameScaleFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::GameScale value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::GameScale Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::GameScale)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Serializes MapObjectView.BlendMode; case 24 builds it. It is a separate class from the
    /// BlendModeFormatter under the Spine namespace that case 58 uses.
    /// </summary>
    public sealed class BlendModeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::MapObjectView.BlendMode>
    {

        public BlendModeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::MapObjectView.BlendMode value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::MapObjectView.BlendMode Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::MapObjectView.BlendMode)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for QuestionDifficulty, built by case 36.
    /// </summary>
    public sealed class QuestionDifficultyFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::QuestionDifficulty>
    {

        public QuestionDifficultyFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::QuestionDifficulty value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::QuestionDifficulty Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::QuestionDifficulty)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for CharacteristicType, built by case 65.
    /// </summary>
    public sealed class CharacteristicTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CharacteristicType>
    {

        public CharacteristicTypeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::CharacteristicType value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::CharacteristicType Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::CharacteristicType)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Int32 formatter for TaskTimingPhase, built by case 66.
    /// </summary>
    public sealed class TaskTimingPhaseFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::TaskTimingPhase>
    {

        public TaskTimingPhaseFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::TaskTimingPhase value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::TaskTimingPhase Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::TaskTimingPhase)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Serializes the nested enum BindKey.KeyEvent under the short name KeyEventFormatter; case 67
    /// builds it.
    /// </summary>
    public sealed class KeyEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::BindKey.KeyEvent>
    {

        public KeyEventFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::BindKey.KeyEvent value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::BindKey.KeyEvent Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::BindKey.KeyEvent)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Serializes the nested enum ScreenshotTaker.Socials; case 77 builds it.
    /// </summary>
    public sealed class SocialsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ScreenshotTaker.Socials>
    {

        public SocialsFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ScreenshotTaker.Socials value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::ScreenshotTaker.Socials Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::ScreenshotTaker.Socials)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


    /// <summary>
    /// Serializes ScreenshotTaker.ShareType; case 78 builds it. It is distinct from the analytics
    /// ShareTypeFormatter that case 43 builds, and only the namespace tells the two apart.
    /// </summary>
    public sealed class ShareTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ScreenshotTaker.ShareType>
    {

        public ShareTypeFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ScreenshotTaker.ShareType value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // As in every formatter in this file, the return value is the byte count written, not
            // the new offset.
            return global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (Int32)value);
        }

        public global::ScreenshotTaker.ShareType Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Any Int32 read here is accepted as a ScreenshotTaker.ShareType without a range
            // check.
            return (global::ScreenshotTaker.ShareType)global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }


}
