/*
 * Stores an EndType as the MessagePack integer of its numeric value and casts it back on reading,
 * so saved data depends on the member numbers, not names.
 */
namespace MessagePack.Formatters.SyteVo.ClipperLib
{
    public sealed class EndTypeFormatter : IMessagePackFormatter<global::SyteVo.ClipperLib.EndType>
    {
        public int Serialize(ref byte[] bytes, int offset, global::SyteVo.ClipperLib.EndType value, IFormatterResolver formatterResolver)
        {
            return MessagePackBinary.WriteInt32(ref bytes, offset, (int)value);
        }

        public global::SyteVo.ClipperLib.EndType Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return (global::SyteVo.ClipperLib.EndType)MessagePackBinary.ReadInt32(bytes, offset, out readSize);
        }
    }
}
