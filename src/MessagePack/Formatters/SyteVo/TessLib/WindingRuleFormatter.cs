/*
 * Encodes a WindingRule as an Int32 of its member value; Deserialize reads one integer, reports
 * its size in readSize and casts it, so only the numbers of members link saved data to the enum.
 */
namespace MessagePack.Formatters.SyteVo.TessLib
{
    public sealed class WindingRuleFormatter : IMessagePackFormatter<global::SyteVo.TessLib.WindingRule>
    {
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.TessLib.WindingRule value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }

        public global::SyteVo.TessLib.WindingRule Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.TessLib.WindingRule)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
