/*
 * Serializes PolyType as its Int32 number and reads it back by the reverse cast.
 */
namespace MessagePack.Formatters.SyteVo.ClipperLib
{
    public sealed class PolyTypeFormatter : IMessagePackFormatter<global::SyteVo.ClipperLib.PolyType>
    {
        /// <summary>
        /// Returns bytes written; the caller adds it to offset before the next write.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.ClipperLib.PolyType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 is cast without checking it names a PolyType member.
        /// </summary>
        public global::SyteVo.ClipperLib.PolyType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.ClipperLib.PolyType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
