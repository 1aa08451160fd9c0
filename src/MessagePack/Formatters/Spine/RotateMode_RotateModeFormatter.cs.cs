/*
 * Serializes RotateMode as its Int32 numeric value and reverses the cast on read.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class RotateModeFormatter : IMessagePackFormatter<global::Spine.RotateMode>
    {
        /// <summary>
        /// Returns bytes written so the caller can advance offset.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.RotateMode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast unchecked; readSize reports bytes consumed.
        /// </summary>
        public global::Spine.RotateMode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.RotateMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
