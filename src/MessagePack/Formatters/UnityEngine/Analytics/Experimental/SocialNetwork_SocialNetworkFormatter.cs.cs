/*
 * Round-trips SocialNetwork through MessagePack as its numeric value, so reordering members
 * changes stored meaning.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class SocialNetworkFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.SocialNetwork>
    {
        /// <summary>
        /// Returns the byte count written so the caller can advance offset; bytes may be
        /// reallocated.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.SocialNetwork value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast to SocialNetwork as is; readSize reports bytes consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.SocialNetwork Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.SocialNetwork)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
