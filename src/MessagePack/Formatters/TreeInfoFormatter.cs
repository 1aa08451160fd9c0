/*
 * Serialize writes a 17-entry array whose keys 0 to 10 are nil and whose keys 11 to 16 hold the
 * prototype index and five floats; Deserialize reads each position by key, skipping the nil ones
 * and any unknown keys, and keeps defaults for keys the data lacks.
 */
namespace MessagePack.Formatters
{
    /// <summary>
    /// Writes a TreeInfo as an array indexed by its [Key] numbers: 17 entries, nil at 0 to 10.
    /// </summary>
    public sealed class TreeInfoFormatter : IMessagePackFormatter<global::TreeInfo>
    {
        public int Serialize(ref byte[] bytes, int offset, global::TreeInfo value, IFormatterResolver formatterResolver)
        {
            if (value == null) return MessagePackBinary.WriteNil(ref bytes, offset);
            var startOffset = offset;
            // 17 is more than a one-byte fixed header holds, so WriteArrayHeader is used, which
            // writes the longer array16 header.
            offset += MessagePackBinary.WriteArrayHeader(ref bytes, offset, 17);
            // Eleven nils, one per key 0 to 10, so PrototypeIndex lands at position 11 as
            // Deserialize expects.
            for (int key = 0; key < 11; key++) offset += MessagePackBinary.WriteNil(ref bytes, offset);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.PrototypeIndex);
            // The five floats are written as 32-bit singles, in the order X, Y, Height,
            // WidthScale, HeightScale, keys 12 to 16.
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, value.X);
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, value.Y);
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, value.Height);
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, value.WidthScale);
            offset += MessagePackBinary.WriteSingle(ref bytes, offset, value.HeightScale);
            return offset - startOffset;
        }

        public global::TreeInfo Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            var result = new global::TreeInfo();
            for (int key = 0; key < length; key++)
            {
                switch (key)
                {
                    case 11: result.PrototypeIndex = MessagePackBinary.ReadInt32(bytes, offset, out readSize); break;
                    case 12: result.X = MessagePackBinary.ReadSingle(bytes, offset, out readSize); break;
                    case 13: result.Y = MessagePackBinary.ReadSingle(bytes, offset, out readSize); break;
                    case 14: result.Height = MessagePackBinary.ReadSingle(bytes, offset, out readSize); break;
                    case 15: result.WidthScale = MessagePackBinary.ReadSingle(bytes, offset, out readSize); break;
                    case 16: result.HeightScale = MessagePackBinary.ReadSingle(bytes, offset, out readSize); break;
                    // Covers keys 0 to 10 and anything past 16: each is skipped as one whole
                    // value.
                    default: readSize = MessagePackBinary.ReadNextBlock(bytes, offset); break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;
            return result;
        }
    }
}
