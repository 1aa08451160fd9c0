/*
 * Round-trips the nested FxaaPreset enum as its Int32 value, casting to int on write and back on
 * read, so renumbering members changes stored meaning.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class FxaaPresetFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.AntialiasingModel.FxaaPreset>
    {
        /// <summary>
        /// Writes at offset and returns bytes written; the buffer may be reallocated through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.AntialiasingModel.FxaaPreset value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast as is, with no membership check; readSize is bytes consumed.
        /// </summary>
        public global::UnityEngine.PostProcessing.AntialiasingModel.FxaaPreset Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.AntialiasingModel.FxaaPreset)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
