/*
 * Stores the nested Mode enum by number rather than name, so renumbering its members changes what
 * earlier data decodes to.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class ModeFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.BuiltinDebugViewsModel.Mode>
    {
        /// <summary>
        /// Returns the count written, which the caller adds to offset; the array may be swapped
        /// through ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.BuiltinDebugViewsModel.Mode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// The read Int32 becomes a Mode by cast alone, unchecked; readSize gives bytes consumed.
        /// </summary>
        public global::UnityEngine.PostProcessing.BuiltinDebugViewsModel.Mode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.BuiltinDebugViewsModel.Mode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
