/*
 * Serializes ShareType as a plain Int32 and reads it back by the reverse cast.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class ShareTypeFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.ShareType>
    {
        /// <summary>
        /// Writes at offset and returns bytes written; the buffer may be swapped through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.ShareType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 is cast without checking it names a member; readSize gives bytes read.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.ShareType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.ShareType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
