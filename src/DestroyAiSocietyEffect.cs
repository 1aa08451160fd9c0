/// <summary>
/// Asks the SocietyController singleton to remove the society whose id was given to the
/// constructor.
/// </summary>
public class DestroyAiSocietyEffect : Effect
{
    // идентификатор общества, которое нужно уничтожить.
    private string _societyId;

    public DestroyAiSocietyEffect(string societyId)
    {
        _societyId = societyId;
    }

    protected override void ResolveEffect()
    {
        SocietyController.Instance.RemoveSociety(_societyId);
    }
}
