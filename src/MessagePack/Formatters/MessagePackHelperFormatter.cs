/*
 * Serialize writes a fixed 18-entry array with nils padding keys 0 to 16 and MapData at key 17,
 * handing the TerrainInfo array to the resolver's formatter; Deserialize walks whatever count the
 * data holds and keeps only key 17.
 */
namespace MessagePack.Formatters
{
    /// <summary>
    /// Writes a MessagePackHelper as an array indexed by its [Key] numbers: 18 entries, nil at 0 to
    /// 16, the terrain records at 17.
    /// </summary>
    public sealed class MessagePackHelperFormatter : IMessagePackFormatter<global::MessagePackHelper>
    {
        public int Serialize(ref byte[] bytes, int offset, global::MessagePackHelper value, IFormatterResolver formatterResolver)
        {
            // Null is one nil byte, which Deserialize reads back as null with readSize 1.
            if (value == null) return MessagePackBinary.WriteNil(ref bytes, offset);
            var startOffset = offset;
            offset += MessagePackBinary.WriteArrayHeader(ref bytes, offset, 18);
            for (int key = 0; key < 17; key++) offset += MessagePackBinary.WriteNil(ref bytes, offset);
            offset += formatterResolver.GetFormatterWithVerify<global::TerrainInfo[]>().Serialize(ref bytes, offset, value.MapData, formatterResolver);
            return offset - startOffset;
        }

        public global::MessagePackHelper Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            var startOffset = offset;
            // The count comes from the data: with 17 or fewer entries MapData is never read and
            // keeps its default.
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            var result = new global::MessagePackHelper();
            for (int key = 0; key < length; key++)
            {
                if (key == 17) result.MapData = formatterResolver.GetFormatterWithVerify<global::TerrainInfo[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                else readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                offset += readSize;
            }
            readSize = offset - startOffset;
            return result;
        }
    }
}
