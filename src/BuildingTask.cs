
/// <summary>
/// A building job that creates its Source in the constructor from ModelID and the "builds" key, so
/// the Source gets whatever ModelID the Model base has set by then.
/// </summary>
public class BuildingTask : Model
{
    public int WorkersCount;
    public int Progress;
    public string BuildingLevelId;
    public Source source;

    public BuildingTask()
    {
        source = new Source(ModelID, "builds");
    }
}
