/*
 * Stores the nested KernelSize enum as its Int32 number through MessagePack, using the same cast
 * both ways.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class KernelSizeFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.DepthOfFieldModel.KernelSize>
    {
        /// <summary>
        /// Returns bytes written so the caller can advance offset; the array may be swapped via
        /// ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.DepthOfFieldModel.KernelSize value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// No check that the read number names a KernelSize member; readSize reports the bytes
        /// consumed from offset.
        /// </summary>
        public global::UnityEngine.PostProcessing.DepthOfFieldModel.KernelSize Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.DepthOfFieldModel.KernelSize)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
