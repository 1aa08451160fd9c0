// Stand-in for UnityEngine.CullingGroup, BoundingSphere and CullingGroupEvent (Unity engine): nothing is drawn, so
// nothing is culled: every sphere set counts as visible and no state change is reported.
namespace UnityEngine
{
    public partial struct BoundingSphere
    {
        public Vector3 position;
        public float radius;
    }

    public partial struct CullingGroupEvent
    {
        public int index { get; }
        public bool isVisible { get; }
    }

    public partial class CullingGroup
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] _spheres = new BoundingSphere[0];

        public StateChanged onStateChanged { get; set; }
        public Camera targetCamera { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array) => _spheres = array;
        public bool IsVisible(int index) => index >= 0 && index < _spheres.Length;
        public void Dispose() => _spheres = new BoundingSphere[0];
    }
}
