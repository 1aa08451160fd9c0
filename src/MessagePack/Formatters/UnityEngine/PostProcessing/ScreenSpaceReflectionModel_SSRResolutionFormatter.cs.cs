/*
 * Stores the nested SSRResolution enum by its Int32 number rather than its name, using the same
 * cast in both directions.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class SSRResolutionFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRResolution>
    {
        /// <summary>
        /// Returns the byte count written so the caller can advance offset; the array may be
        /// reallocated through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRResolution value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts any Int32 read to SSRResolution unchecked; readSize tells the caller how far to
        /// move offset.
        /// </summary>
        public global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRResolution Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.ScreenSpaceReflectionModel.SSRResolution)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
