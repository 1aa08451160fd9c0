/*
 * An ElementType travels as a plain MessagePack integer: the enum is cast to int to write and the
 * int is cast back to read, so names never appear in the data.
 */
namespace MessagePack.Formatters.SyteVo.TessLib
{
    public sealed class ElementTypeFormatter : IMessagePackFormatter<global::SyteVo.TessLib.ElementType>
    {
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.TessLib.ElementType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }

        public global::SyteVo.TessLib.ElementType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.TessLib.ElementType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
