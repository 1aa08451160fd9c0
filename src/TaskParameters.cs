/// <summary>
/// Settings bag filled by the templates' WithParameters lambdas, holding ids for the icon,
/// background and worker animation, plus flags such as Endless and CancelableWhenEmpty; it holds no
/// logic.
/// </summary>
public class TaskParameters
{
    public bool Endless;
    public bool CancelableWhenEmpty;
    public bool CancelableByImprovement;
    public bool TaskEffect;
    public bool PassiveEffect;
    public string FinalEventId;
    public string TaskIconId;
    public string TaskBackgroundId;
    public string WorkerAnimationId;
    public string WorkerBackgroundId;
    public string CalsatroId;
    public bool FirsTime;
    public string MapObjectId;
    public bool MapObjectSingle = false;
    public string TerrainId;
    public WeakEventWrapper CurrentEventWrapper;
}
