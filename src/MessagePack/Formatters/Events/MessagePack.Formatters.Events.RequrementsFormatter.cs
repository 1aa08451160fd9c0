namespace MessagePack.Formatters.Events {
    /// <summary>
    /// Writes a Requrements value as a plain int, so existing saves depend on each member keeping
    /// its number.
    /// </summary>
    public sealed class RequrementsFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Events.WarEvent.Requrements> {
        public RequrementsFormatter() { }
        // Write the `value` at `bytes[offset]`. Return the number of bytes written.
        public int Serialize(ref byte[] bytes, int offset, global::Events.WarEvent.Requrements value, MessagePack.IFormatterResolver formatterResolver) {
            return MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        // Read `bytes` from `offset` and return the value you read, stores length of the `readSize`.
        public global::Events.WarEvent.Requrements Deserialize(byte[] bytes, int offset, MessagePack.IFormatterResolver formatterResolver, out int readSize) {
            // The cast does not check the int, so a value that matches no member is returned
            // unchanged.
            return (global::Events.WarEvent.Requrements)MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
