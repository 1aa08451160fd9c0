/*
 * Round-trips AttachmentType values through MessagePack as their Int32 numbers, not member names.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class AttachmentTypeFormatter : IMessagePackFormatter<global::Spine.AttachmentType>
    {
        /// <summary>
        /// Returns the byte count written so the caller can advance offset; bytes may be replaced
        /// through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.AttachmentType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts the read Int32 back unchecked; readSize gives bytes consumed.
        /// </summary>
        public global::Spine.AttachmentType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.AttachmentType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
