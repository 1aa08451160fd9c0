/// <summary>
/// Two-state city-binding characteristic: values 0 to 49 read as not bound and 50 to 101 as bound,
/// each with its own mark key.
/// </summary>
public class CityBindedCharacteristic : Characteristic
{
    public const string CityBinded = "cityBinded_true";
    public const string NotCityBinded = "cityBinded_false";

    public CityBindedCharacteristic(float value)
        : base(CharacteristicType.CityBinded, value,
            new CharacteristicState(NotCityBinded, "mark_red", 0f, 49f),
            new CharacteristicState(CityBinded, "mark_green", 50f, 101f))
    {
    }
}
