/// <summary>
/// Three-band relationship characteristic, ordered opposite to danger: 0-32 is aggressive with a
/// red mark, 33-66 distrustful with yellow, and 67-100 friendly with green.
/// </summary>
public class RelationshipCharacteristic : Characteristic
{
    public const string Friendly = "relationship_friendly";
    public const string Distrustful = "relationship_distrustful";
    public const string Aggressive = "relationship_aggressive";

    public RelationshipCharacteristic(float value)
        : base(CharacteristicType.Relationship, value,
            new CharacteristicState(Aggressive, "mark_red", 0f, 32f),
            new CharacteristicState(Distrustful, "mark_yellow", 33f, 66f),
            new CharacteristicState(Friendly, "mark_green", 67f, 100f))
    {
    }
}
