/*
 * Round-trips a JoinType through its underlying int: Serialize writes (int)value and Deserialize
 * casts the read integer back, so reordering or renumbering the enum's members changes what saved
 * bytes mean.
 */
namespace MessagePack.Formatters.SyteVo.ClipperLib
{
    public sealed class JoinTypeFormatter : IMessagePackFormatter<global::SyteVo.ClipperLib.JoinType>
    {
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.ClipperLib.JoinType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }

        public global::SyteVo.ClipperLib.JoinType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.ClipperLib.JoinType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
