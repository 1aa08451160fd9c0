/// <summary>
/// Race config record whose head arrays start empty.
/// </summary>
public class Race
{
    public string Id;
    public string Name;
    public string Description;
    public string[] Heads;
    public string[] WarriorHeads;

    public Race()
    {
        Heads = new string[0];
        WarriorHeads = new string[0];
    }
}

/// <summary>
/// Activity config: worker animation, raid frequency and an improvement priority list.
/// </summary>
public class SocietyActivity
{
    public string Id;
    public string Name;
    public string Description;
    public string WorkerAnimationId;

    public int RaidFrequency;

    public string[] ImprovementPriority;
    /// <summary>
    /// Defaults to 1 when config omits it.
    /// </summary>
    public float ImprovementMultiplicator = 1;

    public SocietyActivity()
    {
        ImprovementPriority = new string[0];
    }
}
