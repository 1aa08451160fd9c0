/// <summary>
/// После появления начавшегося пожара в клетке, появляется задание на его тушение.
/// </summary>
public class ExtinguishFireEffect : Effect
{
    private readonly int _chanceToFightFire;

    public ExtinguishFireEffect(int chanceToFightFire)
    {
        _chanceToFightFire = chanceToFightFire;
    }

    protected override void ResolveEffect()
    {
        // A new template carrying the fire-fighting chance is made on each resolution, and its
        // task goes into the source cell.
        ExtinguishFireTaskTemplate extinguishFireTaskTemplate = new ExtinguishFireTaskTemplate(_chanceToFightFire);
        TaskTemplate.CreateTaskFrom(extinguishFireTaskTemplate, Source.Cell);
    }
}
