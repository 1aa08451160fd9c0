/*
 * Serializes the nested SSRReflectionBlendType enum as a plain Int32 through MessagePack, casting
 * to int on write and back on read, so member renumbering changes stored meaning.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class SSRReflectionBlendTypeFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRReflectionBlendType>
    {
        /// <summary>
        /// Returns the bytes written, which the caller adds to offset; bytes may be replaced via
        /// ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRReflectionBlendType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 is cast back without checking it is a defined member; readSize gives
        /// bytes read.
        /// </summary>
        public global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRReflectionBlendType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRReflectionBlendType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
