/*
 * Round-trips PositionMode as an Int32 through MessagePack, by casting both ways.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class PositionModeFormatter : IMessagePackFormatter<global::Spine.PositionMode>
    {
        /// <summary>
        /// Writes at offset and returns the bytes used; the buffer may be replaced through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.PositionMode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// No check that the read number is a defined member; readSize is bytes read.
        /// </summary>
        public global::Spine.PositionMode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.PositionMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
