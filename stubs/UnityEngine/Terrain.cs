// Stand-in for UnityEngine.Terrain, TerrainData, TreeInstance and SplatPrototype (Unity engine): the terrain data holds
// its height, splat and detail maps and trees in arrays ([y, x] as in Unity); nothing is drawn. A new TerrainData is
// 1000 x 600 x 1000 units with a 513 heightmap, 512 alphamap and detail maps, no splat or detail layers and no trees.
namespace UnityEngine
{
    public partial class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    public sealed partial class SplatPrototype { }

    public partial struct TreeInstance
    {
        public Vector3 position;
        public float widthScale, heightScale;
        public Color color, lightmapColor;
        public int prototypeIndex;
    }

    public sealed partial class TerrainData : Object
    {
        private readonly float[,] _heights = new float[513, 513];
        private readonly float[,,] _alphamaps = new float[512, 512, 0];
        private readonly int[][,] _details = new int[0][,];

        public Vector3 size { get; } = new Vector3(1000f, 600f, 1000f);
        public int heightmapWidth => _heights.GetLength(1);
        public int heightmapHeight => _heights.GetLength(0);
        public int alphamapWidth => _alphamaps.GetLength(1);
        public int alphamapHeight => _alphamaps.GetLength(0);
        public int detailWidth => 512;
        public int detailHeight => 512;
        public SplatPrototype[] splatPrototypes => new SplatPrototype[_alphamaps.GetLength(2)];
        public TreeInstance[] treeInstances { get; set; } = new TreeInstance[0];

        public float[,] GetHeights(int xBase, int yBase, int width, int height) => Get(_heights, xBase, yBase, width, height);
        public void SetHeights(int xBase, int yBase, float[,] heights) => Set(_heights, xBase, yBase, heights);

        public int[] GetSupportedLayers(int xBase, int yBase, int totalWidth, int totalHeight)
        {
            var layers = new int[_details.Length];
            for (int i = 0; i < layers.Length; i++) layers[i] = i;
            return layers;
        }

        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer) => Get(_details[layer], xBase, yBase, width, height);
        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details) => Set(_details[layer], xBase, yBase, details);

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            int layers = _alphamaps.GetLength(2);
            var map = new float[height, width, layers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int t = 0; t < layers; t++)
                        map[j, i, t] = _alphamaps[y + j, x + i, t];
            return map;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int t = 0; t < map.GetLength(2); t++)
                        _alphamaps[y + j, x + i, t] = map[j, i, t];
        }

        private static T[,] Get<T>(T[,] source, int x, int y, int width, int height)
        {
            var block = new T[height, width];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    block[j, i] = source[y + j, x + i];
            return block;
        }

        private static void Set<T>(T[,] target, int x, int y, T[,] block)
        {
            for (int j = 0; j < block.GetLength(0); j++)
                for (int i = 0; i < block.GetLength(1); i++)
                    target[y + j, x + i] = block[j, i];
        }
    }
}
