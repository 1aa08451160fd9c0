/*
 * Round-trips AuthorizationNetwork through MessagePack as its Int32 value, using the same cast in
 * both directions.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class AuthorizationNetworkFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.AuthorizationNetwork>
    {
        /// <summary>
        /// Writes at offset and returns the count of bytes used; bytes may be reallocated through
        /// ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.AuthorizationNetwork value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// No check that the read number is a defined member; readSize tells the caller how far to
        /// advance.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.AuthorizationNetwork Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.AuthorizationNetwork)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
