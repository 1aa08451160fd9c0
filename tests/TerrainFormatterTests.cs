/*
 * Round-trips a cell's TerrainInfo through LZ4-compressed MessagePack, using the generated
 * resolver.
 */
using System.Collections.Generic;
using System.IO;
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;
using Xunit;

public class TerrainFormatterTests
{
    [Fact]
    public void CellTerrainReadsBackThroughTheProjectFormatters()
    {
        var terrain = new TerrainInfo
        {
            TerrainId = "cell_12", X = 3, Y = -2, Width = 64, Height = 32,
            AlphaMap = new float[,,] { { { 0.1f, 0.9f } }, { { 1f, 0f } } },
            HeightMap = new float[,] { { 0.5f, 0.25f } },
            Trees = new List<TreeInfo> { new TreeInfo { PrototypeIndex = 2, X = 1.5f, Y = 2.5f, Height = 3f, WidthScale = 0.8f, HeightScale = 1.2f } },
            Details = new List<int[,]> { new int[,] { { 1, 2 }, { 3, 4 } } }
        };
        // The terrain goes in as a one-element array and is read back as TerrainInfo[].
        byte[] bytes = LZ4MessagePackSerializer.Serialize(new[] { terrain }, GeneratedResolver.Instance);

        var read = LZ4MessagePackSerializer.Deserialize<TerrainInfo[]>(new MemoryStream(bytes), GeneratedResolver.Instance);

        // Comparing the JSON text of both objects checks every serialized field by value,
        // including the three-dimensional alpha map, the height map, the tree list and the detail
        // arrays.
        Assert.Equal(JsonConvert.SerializeObject(terrain), JsonConvert.SerializeObject(read[0]));
    }
}
