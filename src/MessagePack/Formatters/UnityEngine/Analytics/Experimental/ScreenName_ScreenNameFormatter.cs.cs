/*
 * Stores ScreenName as its Int32 number, so renumbering members changes what earlier data decodes
 * to.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental
{
    public sealed class ScreenNameFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.ScreenName>
    {
        /// <summary>
        /// Returns the bytes written, which the caller adds to offset; the array may be replaced
        /// via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.ScreenName value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts any Int32 read to ScreenName unchecked; readSize is bytes consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.ScreenName Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.ScreenName)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
