/*
 * Stores TriggerLifecycleEvent by its Int32 value rather than its name, casting to int on write
 * and back on read.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker
{
    public sealed class TriggerLifecycleEventFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.Tracker.TriggerLifecycleEvent>
    {
        /// <summary>
        /// Returns bytes written, which the caller adds to offset before writing more; the array
        /// may be replaced through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.Tracker.TriggerLifecycleEvent value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 becomes a TriggerLifecycleEvent by cast alone, with no membership check;
        /// readSize reports bytes consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.Tracker.TriggerLifecycleEvent Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.Tracker.TriggerLifecycleEvent)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
