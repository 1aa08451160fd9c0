/*
 * Serializes the nested Method enum as a plain Int32 number through MessagePack, reading it back
 * by the reverse cast.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class MethodFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.AntialiasingModel.Method>
    {
        /// <summary>
        /// Returns the bytes used so the caller can advance offset; bytes may be replaced via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.AntialiasingModel.Method value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts the read Int32 back without checking it names a Method member; readSize reports
        /// bytes read.
        /// </summary>
        public global::UnityEngine.PostProcessing.AntialiasingModel.Method Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.AntialiasingModel.Method)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
