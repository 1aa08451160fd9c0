/// <summary>
/// Cult entry for societies with an ID, icon, name and specialities.
/// </summary>
public class SocietyCult : Model
{
    public string ID;
    public string IconId;
    public string Name;
    public string[] Speciality;

    public SocietyCult() {
    }
}

/// <summary>
/// Relationship level config: an integer value range with its warfare chance, trade rules and
/// backgrounds.
/// </summary>
public class SocietyRelationshipInfo : Model
{
    public string Id;
    public string Name;
    public int MinValue;
    public int MaxValue;

    public float WarfareChance;
    public bool CanTrade;

    public float TradeBonus;

    public string DependentBackgroundId;
    public string IndependentBackgroundId;
    public string DependentEffectBackgroundId;
    public string IndependentEffectBackgroundId;
}


/// <summary>
/// Link from the owning society to another society by ID.
/// </summary>
public class SocietyRelationship : Model
{
    public string TargetSocietyId;
    public float Value;
}
