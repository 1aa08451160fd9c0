/*
 * Serialize writes a 9-entry array in key order, the id and four ints directly and the alpha map,
 * height map, trees and details through the resolver's formatters; Deserialize reads the count
 * from the data and dispatches each position by key, so the two methods must keep the same
 * numbering. Both return the bytes used, which callers add to their offset.
 */
namespace MessagePack.Formatters
{
    /// <summary>
    /// Writes a TerrainInfo as an array indexed by its [Key] numbers 0 to 8. On reading, indexes it
    /// does not know are skipped and fields missing from the data keep their initial values.
    /// </summary>
    public sealed class TerrainInfoFormatter : IMessagePackFormatter<global::TerrainInfo>
    {
        public int Serialize(ref byte[] bytes, int offset, global::TerrainInfo value, IFormatterResolver formatterResolver)
        {
            // A null TerrainInfo becomes a single nil, which Deserialize turns back into null with
            // readSize 1.
            if (value == null) return MessagePackBinary.WriteNil(ref bytes, offset);
            var startOffset = offset;
            // The fixed header is one byte and holds counts up to 15; 9 fits, and the count must
            // equal the number of fields written below.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 9);
            // Write order is the key order: position 0 is TerrainId and position 8 is Details,
            // matching the cases in Deserialize.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.TerrainId, formatterResolver);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.X);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.Y);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.Width);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.Height);
            // Multidimensional arrays and lists go through the resolver, so it must supply
            // formatters for float[,,], float[,], List<TreeInfo> and List<int[,]>;
            // GetFormatterWithVerify throws when one is missing.
            offset += formatterResolver.GetFormatterWithVerify<float[,,]>().Serialize(ref bytes, offset, value.AlphaMap, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<float[,]>().Serialize(ref bytes, offset, value.HeightMap, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::TreeInfo>>().Serialize(ref bytes, offset, value.Trees, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<int[,]>>().Serialize(ref bytes, offset, value.Details, formatterResolver);
            return offset - startOffset;
        }

        public global::TerrainInfo Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            if (MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Fields whose key lies beyond the data's count keep the values a new TerrainInfo
            // starts with; with a count of 7, Trees and Details are not read.
            var result = new global::TerrainInfo();
            for (int key = 0; key < length; key++)
            {
                switch (key)
                {
                    case 0: result.TerrainId = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize); break;
                    case 1: result.X = MessagePackBinary.ReadInt32(bytes, offset, out readSize); break;
                    case 2: result.Y = MessagePackBinary.ReadInt32(bytes, offset, out readSize); break;
                    case 3: result.Width = MessagePackBinary.ReadInt32(bytes, offset, out readSize); break;
                    case 4: result.Height = MessagePackBinary.ReadInt32(bytes, offset, out readSize); break;
                    case 5: result.AlphaMap = formatterResolver.GetFormatterWithVerify<float[,,]>().Deserialize(bytes, offset, formatterResolver, out readSize); break;
                    case 6: result.HeightMap = formatterResolver.GetFormatterWithVerify<float[,]>().Deserialize(bytes, offset, formatterResolver, out readSize); break;
                    case 7: result.Trees = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::TreeInfo>>().Deserialize(bytes, offset, formatterResolver, out readSize); break;
                    case 8: result.Details = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<int[,]>>().Deserialize(bytes, offset, formatterResolver, out readSize); break;
                    // Keys 9 and above are skipped whole, so data with more entries than this
                    // class knows still reads.
                    default: readSize = MessagePackBinary.ReadNextBlock(bytes, offset); break;
                }
                offset += readSize;
            }
            readSize = offset - startOffset;
            return result;
        }
    }
}
