/*
 * Serializes TextureWrap as its Int32 value and reads it back by the reverse cast.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class TextureWrapFormatter : IMessagePackFormatter<global::Spine.TextureWrap>
    {
        /// <summary>
        /// Returns bytes written; the caller adds this to offset.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.TextureWrap value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts any read Int32 to TextureWrap unchecked; readSize is bytes consumed.
        /// </summary>
        public global::Spine.TextureWrap Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.TextureWrap)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
