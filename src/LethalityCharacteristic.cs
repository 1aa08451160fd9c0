/// <summary>
/// Three-band lethality characteristic: 0-32 is weak, 33-66 strong and 67-100 very strong, marked
/// green, yellow and red.
/// </summary>
public class LethalityCharacteristic : Characteristic
{
    public const string Weak = "lethality_weak";
    public const string Strong = "lethality_strong";
    public const string VeryStrong = "lethality_very_strong";

    public LethalityCharacteristic(float value)
        : base(CharacteristicType.Lethality, value,
            new CharacteristicState(Weak, "mark_green", 0f, 32f),
            new CharacteristicState(Strong, "mark_yellow", 33f, 66f),
            new CharacteristicState(VeryStrong, "mark_red", 67f, 100f))
    {
    }
}
