// Stand-in for UnityEngine.ParticleSystem, its modules and enums (Unity engine): the modules hold their values on the
// system, as Unity's module structs do; no particle is emitted or drawn.
namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant }
    public enum ParticleSystemShapeType { Mesh = 6 }
    public enum ParticleSystemMeshShapeType { Edge = 1 }

    public partial class ParticleSystem : Component
    {
        private bool _emissionEnabled = true, _shapeEnabled = true, _alignToDirection, _useMeshColors = true;
        /// <summary>
        /// Starts as a constant 0; a new Unity system emits 10 per second.
        /// </summary>
        private MinMaxCurve _rateOverTime;
        /// <summary>
        /// Starts at 0, Sphere in Unity's numbering; a new Unity system has a cone shape.
        /// </summary>
        private ParticleSystemShapeType _shapeType;
        private ParticleSystemMeshShapeType _meshShapeType;
        private Mesh _mesh;

        public EmissionModule emission => new EmissionModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };

        public void Play() { }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps._emissionEnabled; set => ps._emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps._rateOverTime; set => ps._rateOverTime = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps._shapeEnabled; set => ps._shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => ps._shapeType; set => ps._shapeType = value; }
            public ParticleSystemMeshShapeType meshShapeType { get => ps._meshShapeType; set => ps._meshShapeType = value; }
            public Mesh mesh { get => ps._mesh; set => ps._mesh = value; }
            public bool alignToDirection { get => ps._alignToDirection; set => ps._alignToDirection = value; }
            public bool useMeshColors { get => ps._useMeshColors; set => ps._useMeshColors = value; }
        }
    }
}
