/*
 * Round-trips AcquisitionSource as its Int32 numeric value through MessagePack, so the stream
 * holds numbers and renumbering members would change what existing data decodes to.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class AcquisitionSourceFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.AcquisitionSource>
    {
        /// <summary>
        /// Writes at offset and returns the bytes written; bytes may be reallocated through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.AcquisitionSource value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts the read Int32 back unchecked; readSize is the bytes consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.AcquisitionSource Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.AcquisitionSource)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
