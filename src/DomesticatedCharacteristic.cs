/// <summary>
/// Two-state domestication characteristic: 0 to 49 reads as not domesticated and 50 to 101 as
/// domesticated; the factory starts it at 0.
/// </summary>
public class DomesticatedCharacteristic : Characteristic
{
    public const string Domesticated = "domesticated_true";
    public const string NotDomesticated = "domesticated_false";

    public DomesticatedCharacteristic(float value)
        : base(CharacteristicType.Domesticated, value,
            new CharacteristicState(NotDomesticated, "mark_red", 0f, 49f),
            new CharacteristicState(Domesticated, "mark_green", 50f, 101f))
    {
    }
}
