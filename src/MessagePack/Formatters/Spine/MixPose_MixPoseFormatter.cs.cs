/*
 * Stores MixPose as its Int32 number, so member renumbering changes the meaning of stored bytes.
 */
namespace MessagePack.Formatters.Spine
{
    public sealed class MixPoseFormatter : IMessagePackFormatter<global::Spine.MixPose>
    {
        /// <summary>
        /// Returns the count written; bytes may be swapped via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.MixPose value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// readSize tells the caller how far to move offset.
        /// </summary>
        public global::Spine.MixPose Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.MixPose)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
