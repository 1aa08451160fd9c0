/*
 * Stores TransformMode as its Int32 number, so renumbering members changes what stored data means.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class TransformModeFormatter : IMessagePackFormatter<global::Spine.TransformMode>
    {
        /// <summary>
        /// Returns the count written; the buffer may be swapped through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.TransformMode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// readSize tells the caller how far to advance offset.
        /// </summary>
        public global::Spine.TransformMode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.TransformMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
