// Stand-in for the SyteVo ClipperLib and TessLib libraries: the enums the game's MessagePack formatters name.
namespace SyteVo
{
    public enum PathQuality { }
}

namespace SyteVo.ClipperLib
{
    public enum ClipType { }
    public enum PolyType { }
    public enum PolyFillType { }
    public enum JoinType { }
    public enum EndType { }
}

namespace SyteVo.TessLib
{
    public enum WindingRule { }
    public enum ElementType { }
    public enum ContourOrientation { }
}
