// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data asset, loaded by Resources from JSON.
namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
    }
}
