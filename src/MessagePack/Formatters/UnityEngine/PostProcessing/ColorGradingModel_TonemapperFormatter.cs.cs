/*
 * Serializes the nested Tonemapper enum as a plain Int32, so reordering or renumbering its members
 * changes stored meaning.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class TonemapperFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.ColorGradingModel.Tonemapper>
    {
        /// <summary>
        /// Returns the byte count written, which the caller adds to offset; bytes may be replaced
        /// through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.ColorGradingModel.Tonemapper value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Casts the read Int32 back unchecked; readSize tells the caller how far this read
        /// advanced.
        /// </summary>
        public global::UnityEngine.PostProcessing.ColorGradingModel.Tonemapper Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.ColorGradingModel.Tonemapper)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
