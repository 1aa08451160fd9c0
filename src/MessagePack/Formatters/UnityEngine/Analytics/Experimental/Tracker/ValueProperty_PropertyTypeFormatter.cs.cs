/*
 * Stores the nested PropertyType enum as its Int32 number through MessagePack, so the stream holds
 * numbers and renumbering members changes what stored data means.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker
{
    public sealed class PropertyTypeFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.Tracker.ValueProperty.PropertyType>
    {
        /// <summary>
        /// Returns the byte count written, which the caller adds to offset; the array may be
        /// swapped via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.Tracker.ValueProperty.PropertyType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 is cast to PropertyType unchecked; readSize tells the caller how far to
        /// advance.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.Tracker.ValueProperty.PropertyType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.Tracker.ValueProperty.PropertyType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
