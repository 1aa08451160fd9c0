/*
 * Saves a PathQuality as its int value and reads it back by cast; the member numbers, not their
 * names, are what the data keeps, so they must stay fixed.
 */
namespace MessagePack.Formatters.SyteVo
{
    public sealed class PathQualityFormatter : IMessagePackFormatter<global::SyteVo.PathQuality>
    {
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.PathQuality value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }

        public global::SyteVo.PathQuality Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.PathQuality)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
