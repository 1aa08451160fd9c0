namespace MessagePack.Formatters.Spine.Unity.Examples {
    /// <summary>
    /// Saves a SpineBeginnerBodyState as its int value, so the enum's member numbering is part of
    /// the stored format.
    /// </summary>
    public sealed class SpineBeginnerBodyStateFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Spine.Unity.Examples.SpineBeginnerBodyState> {
        public SpineBeginnerBodyStateFormatter() { }
        // Write the `value` at `bytes[offset]`. Return the number of bytes written.
        public int Serialize(ref byte[] bytes, int offset, global::Spine.Unity.Examples.SpineBeginnerBodyState value, MessagePack.IFormatterResolver formatterResolver) {
            return MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        // Read `bytes` from `offset` and return the value you read, stores length of the `readSize`.
        public global::Spine.Unity.Examples.SpineBeginnerBodyState Deserialize(byte[] bytes, int offset, MessagePack.IFormatterResolver formatterResolver, out int readSize) {
            // The int is cast without checking, so unknown numbers come back as unnamed enum
            // values and no error is raised.
            return (global::Spine.Unity.Examples.SpineBeginnerBodyState)MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
