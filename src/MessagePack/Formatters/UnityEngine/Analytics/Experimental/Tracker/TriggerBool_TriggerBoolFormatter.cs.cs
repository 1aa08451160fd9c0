/*
 * Serializes TriggerBool as a plain Int32 number and reverses the cast on read, so member
 * renumbering changes stored meaning.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker
{
    public sealed class TriggerBoolFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.Tracker.TriggerBool>
    {
        /// <summary>
        /// Returns the byte count written so the caller can advance offset; bytes may be swapped
        /// via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.Tracker.TriggerBool value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast to TriggerBool as is; readSize tells the caller how far the read
        /// went.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.Tracker.TriggerBool Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.Tracker.TriggerBool)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
