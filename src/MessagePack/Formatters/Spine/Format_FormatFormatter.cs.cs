/*
 * Round-trips Format values as plain Int32 numbers through MessagePack.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class FormatFormatter : IMessagePackFormatter<global::Spine.Format>
    {
        /// <summary>
        /// Writes at offset and returns the byte count, which the caller adds to offset; bytes may
        /// be reallocated.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.Format value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 is cast without checking it names a member.
        /// </summary>
        public global::Spine.Format Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.Format)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
