/*
 * Round-trips TextureFilter through MessagePack as plain Int32 numbers, not names.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class TextureFilterFormatter : IMessagePackFormatter<global::Spine.TextureFilter>
    {
        /// <summary>
        /// Writes at offset and returns bytes written; the array may be replaced through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.TextureFilter value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The Int32 read is cast without checking it is a defined member.
        /// </summary>
        public global::Spine.TextureFilter Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.TextureFilter)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
