/*
 * Serializes TriggerType as a plain Int32, using the same cast in both directions so values
 * round-trip unchanged.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker
{
    public sealed class TriggerTypeFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.Tracker.TriggerType>
    {
        /// <summary>
        /// Returns bytes written so the caller can advance offset; bytes may be replaced through
        /// ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.Tracker.TriggerType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// No check that the read number is a defined TriggerType member; readSize reports bytes
        /// consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.Tracker.TriggerType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.Tracker.TriggerType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
