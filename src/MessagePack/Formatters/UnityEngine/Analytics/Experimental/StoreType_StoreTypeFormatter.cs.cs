/*
 * Stores StoreType as its Int32 number, casting to int on write and back on read.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class StoreTypeFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.StoreType>
    {
        /// <summary>
        /// Returns bytes written, which the caller adds to offset; the array may be replaced via
        /// ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.StoreType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// No check that the read value is a defined member; readSize is bytes consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.StoreType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.StoreType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
