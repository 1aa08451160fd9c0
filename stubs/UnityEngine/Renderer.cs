// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer, LineRenderer and MaterialPropertyBlock (Unity engine):
// plain holders; nothing is drawn. Without a view to cull, an enabled renderer on an active object counts as visible.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private Material _material;
        private bool _ownMaterial;
        private MaterialPropertyBlock _properties;

        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial { get => _material; set { _material = value; _ownMaterial = false; } }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial && _material != null) { _material = new Material(_material); _ownMaterial = true; }
                return _material;
            }
            set { _material = value; _ownMaterial = true; }
        }

        /// <summary>The world box: zero size at the object's position, or the sprite's box for a SpriteRenderer.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _properties = properties;
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(b.center, scale), Vector3.Scale(b.size, scale));
            }
        }
    }

    public partial class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int numPositions { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _positions.Length);
            Array.Copy(_positions, positions, n);
            return n;
        }
    }

    public sealed partial class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value) => _textures[name] = value;
    }
}
