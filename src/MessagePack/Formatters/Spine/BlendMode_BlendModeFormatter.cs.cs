/*
 * Stores each BlendMode as its Int32 number, so renumbering members changes what stored data
 * decodes to.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class BlendModeFormatter : IMessagePackFormatter<global::Spine.BlendMode>
    {
        /// <summary>
        /// Returns bytes written; the array may be replaced through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.BlendMode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// readSize reports the bytes consumed from offset.
        /// </summary>
        public global::Spine.BlendMode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.BlendMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
