/*
 * Writes the ContourOrientation's numeric value with WriteInt32 and rebuilds it by casting the
 * result of ReadInt32; readSize is the byte length MessagePack used for that integer, which the
 * caller adds to its offset.
 */
namespace MessagePack.Formatters.SyteVo.TessLib
{
    public sealed class ContourOrientationFormatter : IMessagePackFormatter<global::SyteVo.TessLib.ContourOrientation>
    {
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.TessLib.ContourOrientation value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }

        public global::SyteVo.TessLib.ContourOrientation Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.TessLib.ContourOrientation)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
