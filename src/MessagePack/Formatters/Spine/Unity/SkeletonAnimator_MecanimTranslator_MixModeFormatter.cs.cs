/*
 * Round-trips the nested MixMode enum as its Int32 number, casting to int on write and back on
 * read.
 */
namespace MessagePack.Formatters.Spine.Unity
{
    public sealed class MixModeFormatter : IMessagePackFormatter<global::Spine.Unity.SkeletonAnimator.MecanimTranslator.MixMode>
    {
        /// <summary>
        /// Writes at offset and returns the bytes used, which the caller adds to offset; bytes may
        /// be reallocated.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.Unity.SkeletonAnimator.MecanimTranslator.MixMode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 is cast without checking it names a defined member.
        /// </summary>
        public global::Spine.Unity.SkeletonAnimator.MecanimTranslator.MixMode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.Unity.SkeletonAnimator.MecanimTranslator.MixMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
