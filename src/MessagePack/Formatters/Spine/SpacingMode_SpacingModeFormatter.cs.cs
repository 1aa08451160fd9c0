/*
 * Stores SpacingMode by number, so renumbering members changes what older data decodes to.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class SpacingModeFormatter : IMessagePackFormatter<global::Spine.SpacingMode>
    {
        /// <summary>
        /// Returns the byte count written; bytes may be reallocated via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.SpacingMode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// readSize gives the bytes this read took from offset.
        /// </summary>
        public global::Spine.SpacingMode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.SpacingMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
