/*
 * Serializes the nested Mode enum as a plain Int32, so renumbering its members changes what older
 * data decodes to.
 */
namespace MessagePack.Formatters.Spine.Unity
{
    public sealed class ModeFormatter : IMessagePackFormatter<global::Spine.Unity.SkeletonUtilityBone.Mode>
    {
        /// <summary>
        /// Returns bytes written; the array may be replaced via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::Spine.Unity.SkeletonUtilityBone.Mode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// readSize reports the bytes consumed from offset.
        /// </summary>
        public global::Spine.Unity.SkeletonUtilityBone.Mode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::Spine.Unity.SkeletonUtilityBone.Mode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
