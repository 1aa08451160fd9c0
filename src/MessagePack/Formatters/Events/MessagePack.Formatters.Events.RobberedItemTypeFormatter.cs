namespace MessagePack.Formatters.Events {
    /// <summary>
    /// Stores a RobberedItemType as its underlying int, so saved data holds the numeric value and
    /// not the member name; renumbering or reordering the enum changes what old data loads as.
    /// </summary>
    public sealed class RobberedItemTypeFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Events.RandomCriminals.RobberedItemType> {
        public RobberedItemTypeFormatter() { }
        // Write the `value` at `bytes[offset]`. Return the number of bytes written.
        public int Serialize(ref byte[] bytes, int offset, global::Events.RandomCriminals.RobberedItemType value, MessagePack.IFormatterResolver formatterResolver) {
            return MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }
        // Read `bytes` from `offset` and return the value you read, stores length of the `readSize`.
        public global::Events.RandomCriminals.RobberedItemType Deserialize(byte[] bytes, int offset, MessagePack.IFormatterResolver formatterResolver, out int readSize) {
            // The cast never checks the int, so a number with no matching member still comes back
            // as a RobberedItemType value.
            return (global::Events.RandomCriminals.RobberedItemType)MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
