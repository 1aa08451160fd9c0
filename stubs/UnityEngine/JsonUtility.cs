// Stand-in for UnityEngine.JsonUtility (Unity engine): ToJson through Newtonsoft.Json.
using Newtonsoft.Json;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }
}
