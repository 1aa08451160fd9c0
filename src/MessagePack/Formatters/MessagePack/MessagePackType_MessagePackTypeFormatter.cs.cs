/*
 * Round-trips MessagePackType values as a single byte rather than an Int32, at the caller's
 * offset.
 */
namespace MessagePack.Formatters
{
    public sealed class MessagePackTypeFormatter : IMessagePackFormatter<MessagePackType>
    {
        /// <summary>
        /// Returns the bytes written; the buffer may be swapped through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, MessagePackType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteByte(ref bytes, offset, (byte)value);
        }
        
        /// <summary>
        /// readSize reports how far this read advanced.
        /// </summary>
        public MessagePackType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (MessagePackType)MessagePackBinary.ReadByte(bytes, offset, out readSize);
        }
    }
}
