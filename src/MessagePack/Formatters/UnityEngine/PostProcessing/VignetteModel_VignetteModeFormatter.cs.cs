/*
 * Round-trips VignetteModel.Mode as its Int32 value, so renumbering members changes what older
 * data decodes to.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class VignetteModeFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.VignetteModel.Mode>
    {
        /// <summary>
        /// Writes at offset and returns bytes written; the buffer may be swapped through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.VignetteModel.Mode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 is cast back with no membership check; readSize reports bytes consumed.
        /// </summary>
        public global::UnityEngine.PostProcessing.VignetteModel.Mode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.VignetteModel.Mode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
