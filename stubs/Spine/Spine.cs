// Stand-in for the Spine runtime core (namespace Spine): the enums named by the game's MessagePack formatters.
namespace Spine
{
    public enum AttachmentType { }
    public enum BlendMode { }
    public enum Format { }
    public enum MixDirection { }
    public enum MixPose { }
    public enum PositionMode { }
    public enum RotateMode { }
    public enum SpacingMode { }
    public enum TextureFilter { }
    public enum TextureWrap { }
    public enum TransformMode { }
}
