/// <summary>
/// Builds a SocietyContext from a Society, adding nothing to the base class.
/// </summary>
public class SocietyContextDefault : SocietyContext
{
    public SocietyContextDefault(Society society) : base(society)
    {
    }
}
