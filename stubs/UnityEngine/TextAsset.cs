// Stand-in for UnityEngine.TextAsset (Unity engine): the bytes of a file under the resources folder.
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }

        public byte[] bytes { get; }

        public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
    }
}
