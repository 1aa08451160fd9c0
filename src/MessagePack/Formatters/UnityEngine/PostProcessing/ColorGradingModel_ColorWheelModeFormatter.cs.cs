/*
 * Round-trips the nested ColorWheelMode enum as its Int32 value, casting to int on write and back
 * on read.
 */
namespace MessagePack.Formatters.UnityEngine.PostProcessing
{
    public sealed class ColorWheelModeFormatter : IMessagePackFormatter<global::UnityEngine.PostProcessing.ColorGradingModel.ColorWheelMode>
    {
        /// <summary>
        /// Writes at offset and returns bytes written so the caller can advance; the buffer may be
        /// reallocated via ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.ColorGradingModel.ColorWheelMode value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        
        /// <summary>
        /// Any Int32 read is cast to ColorWheelMode as is, with no check that it is a defined
        /// member; readSize is bytes consumed.
        /// </summary>
        public global::UnityEngine.PostProcessing.ColorGradingModel.ColorWheelMode Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::UnityEngine.PostProcessing.ColorGradingModel.ColorWheelMode)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
