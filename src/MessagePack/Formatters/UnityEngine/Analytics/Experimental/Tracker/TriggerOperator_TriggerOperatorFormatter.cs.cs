/*
 * Round-trips TriggerOperator through MessagePack as its Int32 number, so renumbering members
 * changes what older data decodes to.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker
{
    public sealed class TriggerOperatorFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.Tracker.TriggerOperator>
    {
        /// <summary>
        /// Writes at offset and returns the count of bytes used; the buffer may be reallocated via
        /// ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.Tracker.TriggerOperator value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts any read Int32 back without checking it names a member; readSize gives bytes read.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.Tracker.TriggerOperator Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.Tracker.TriggerOperator)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
