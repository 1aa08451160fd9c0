/*
 * Serializes MixDirection as its numeric Int32 value and reads it back by the same cast.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class MixDirectionFormatter : IMessagePackFormatter<global::Spine.MixDirection>
    {
        /// <summary>
        /// Returns bytes written; the caller advances offset by it.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.MixDirection value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast to MixDirection as is; readSize is bytes consumed.
        /// </summary>
        public global::Spine.MixDirection Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.MixDirection)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
