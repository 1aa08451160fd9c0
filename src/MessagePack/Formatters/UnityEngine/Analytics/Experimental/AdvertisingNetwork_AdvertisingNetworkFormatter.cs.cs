/*
 * Serializes AdvertisingNetwork by number rather than name, so member renumbering changes the
 * meaning of stored bytes.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class AdvertisingNetworkFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.AdvertisingNetwork>
    {
        /// <summary>
        /// Returns bytes written so the caller can advance offset; the buffer may be swapped
        /// through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.AdvertisingNetwork value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 becomes an AdvertisingNetwork by cast alone; readSize reports bytes
        /// consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.AdvertisingNetwork Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.AdvertisingNetwork)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
