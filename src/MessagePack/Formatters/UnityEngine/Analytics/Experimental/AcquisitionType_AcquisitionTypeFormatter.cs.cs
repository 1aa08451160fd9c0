/*
 * Stores AcquisitionType as a plain Int32, casting to int on write and back to the enum on read.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class AcquisitionTypeFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.AcquisitionType>
    {
        /// <summary>
        /// Returns the byte count written, which the caller adds to offset; the array may be
        /// replaced via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.AcquisitionType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast as is, with no check that it names a defined member.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.AcquisitionType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.AcquisitionType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
