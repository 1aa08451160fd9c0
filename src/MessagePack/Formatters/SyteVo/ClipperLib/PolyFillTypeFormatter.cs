/*
 * Stores PolyFillType by its Int32 value rather than its name, so renumbering members changes
 * stored meaning.
 */
namespace MessagePack.Formatters.SyteVo.ClipperLib
{
    public sealed class PolyFillTypeFormatter : IMessagePackFormatter<global::SyteVo.ClipperLib.PolyFillType>
    {
        /// <summary>
        /// Writes at offset and returns bytes written; the buffer may be swapped via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.ClipperLib.PolyFillType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// readSize tells the caller how far this read advanced.
        /// </summary>
        public global::SyteVo.ClipperLib.PolyFillType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.ClipperLib.PolyFillType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
