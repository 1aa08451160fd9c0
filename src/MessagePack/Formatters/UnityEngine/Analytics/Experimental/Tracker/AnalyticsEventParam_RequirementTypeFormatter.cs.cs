/*
 * Round-trips the nested RequirementType enum as its Int32 value through MessagePack, so the
 * stream holds numbers and renumbering its members would change what existing data decodes to.
 */
namespace MessagePack.Formatters.UnityEngine.Analytics.Experimental.Tracker
{
    public sealed class RequirementTypeFormatter : IMessagePackFormatter<global::UnityEngine.Analytics.Experimental.Tracker.AnalyticsEventParam.RequirementType>
    {
        /// <summary>
        /// Writes at offset and returns the bytes used; the buffer may be reallocated through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.Analytics.Experimental.Tracker.AnalyticsEventParam.RequirementType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts the read Int32 back unchecked, with no check that it names a member; readSize is
        /// bytes consumed.
        /// </summary>
        public global::UnityEngine.Analytics.Experimental.Tracker.AnalyticsEventParam.RequirementType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.Analytics.Experimental.Tracker.AnalyticsEventParam.RequirementType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
