/*
 * Round-trips ClipType through MessagePack as its Int32 number, by casting in both directions.
 */
namespace MessagePack.Formatters.SyteVo.ClipperLib
{
    public sealed class ClipTypeFormatter : IMessagePackFormatter<global::SyteVo.ClipperLib.ClipType>
    {
        /// <summary>
        /// Returns the byte count written so the caller can advance offset; bytes may be replaced.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.ClipperLib.ClipType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast to ClipType unchecked; readSize is bytes read.
        /// </summary>
        public global::SyteVo.ClipperLib.ClipType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.ClipperLib.ClipType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
