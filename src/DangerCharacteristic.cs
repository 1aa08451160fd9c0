/// <summary>
/// Three-band danger characteristic: 0-32 is weak, 33-66 strong and 67-100 very strong, with green,
/// yellow and red mark keys respectively.
/// </summary>
public class DangerCharacteristic : Characteristic
{
    public const string Weak = "danger_weak";
    public const string Strong = "danger_strong";
    public const string VeryStrong = "danger_very_strong";

    public DangerCharacteristic(float value)
        : base(CharacteristicType.Danger, value,
            new CharacteristicState(Weak, "mark_green", 0f, 32f),
            new CharacteristicState(Strong, "mark_yellow", 33f, 66f),
            new CharacteristicState(VeryStrong, "mark_red", 67f, 100f))
    {
    }
}
