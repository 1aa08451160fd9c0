/// <summary>
/// Three-band infectiousness characteristic: 0-32 is weak, 33-66 strong and 67-100 very strong; the
/// factory gives it a random starting value.
/// </summary>
public class InfectiousnessCharacteristic : Characteristic
{
    public const string Weak = "infectiousness_weak";
    public const string Strong = "infectiousness_strong";
    public const string VeryStrong = "infectiousness_very_strong";

    public InfectiousnessCharacteristic(float value)
        : base(CharacteristicType.Infectiousness, value,
            new CharacteristicState(Weak, "mark_green", 0f, 32f),
            new CharacteristicState(Strong, "mark_yellow", 33f, 66f),
            new CharacteristicState(VeryStrong, "mark_red", 67f, 100f))
    {
    }
}
