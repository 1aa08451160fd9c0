/// <summary>
/// Two effects: one adds the source effect's own task to its cell; the other creates a temple-lands
/// task for a cult on the source cell and scales that cult's worship-discount multiplier by 0.95 on
/// each resolve, so 1 becomes 0.95, then 0.9025.
/// </summary>
public class CreateTaskEffect : Effect
{
    public CreateTaskEffect()
    {
    }

    protected override void ResolveEffect()
    {
        Source.Cell.AddTask(Source.Task);
    }
}

public class CreateTempleLandsEffect : Effect
{
    private string _cultId;

    public CreateTempleLandsEffect(string cultId)
    {
        _cultId = cultId;
    }

    protected override void ResolveEffect()
    {
        var templeLandsTaskModel = new TempleLandsTaskTemplate(_cultId);
        TaskTemplate.CreateTaskFrom<TempleLandsTaskTemplate>(templeLandsTaskModel, this.Source.Cell);

        GameContext.Current.Cults[_cultId].WorshipDiscount.MultiplyModifier *= 0.95f;
    }
}
