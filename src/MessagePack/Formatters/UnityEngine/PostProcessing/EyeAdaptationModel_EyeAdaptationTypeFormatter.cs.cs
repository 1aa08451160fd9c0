/*
 * Round-trips the nested EyeAdaptationType enum as its Int32 value, so renumbering members changes
 * what existing data decodes to.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class EyeAdaptationTypeFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.EyeAdaptationModel.EyeAdaptationType>
    {
        /// <summary>
        /// Writes at offset and returns the count of bytes used; the buffer may be reallocated
        /// through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.EyeAdaptationModel.EyeAdaptationType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read becomes an EyeAdaptationType by cast alone, with no membership check;
        /// readSize is bytes consumed.
        /// </summary>
        public global::UnityEngine.PostProcessing.EyeAdaptationModel.EyeAdaptationType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.EyeAdaptationModel.EyeAdaptationType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
