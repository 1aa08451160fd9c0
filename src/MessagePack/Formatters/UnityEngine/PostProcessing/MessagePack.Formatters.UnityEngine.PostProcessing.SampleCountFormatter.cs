namespace MessagePack.Formatters.UnityEngine.PostProcessing {
    /// <summary>
    /// Writes a SampleCount as its int value through WriteInt32, so stored data follows the enum's
    /// numbering and not its member names.
    /// </summary>
    public sealed class SampleCountFormatter : MessagePack.Formatters.IMessagePackFormatter<global::UnityEngine.PostProcessing.AmbientOcclusionModel.SampleCount> {
        public SampleCountFormatter() { }
        // Write the `value` at `bytes[offset]`. Return the number of bytes written.
        public int Serialize(ref byte[] bytes, int offset, global::UnityEngine.PostProcessing.AmbientOcclusionModel.SampleCount value, MessagePack.IFormatterResolver formatterResolver) {
            return MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        // Read `bytes` from `offset` and return the value you read, stores length of the `readSize`.
        public global::UnityEngine.PostProcessing.AmbientOcclusionModel.SampleCount Deserialize(byte[] bytes, int offset, MessagePack.IFormatterResolver formatterResolver, out int readSize) {
            // No range check happens here, so any int read back becomes a SampleCount, even one no
            // member defines.
            return (global::UnityEngine.PostProcessing.AmbientOcclusionModel.SampleCount)MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
