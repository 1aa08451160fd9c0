/// <summary>
/// State ids of animal characteristics, as RelationshipStateIn and DomesticatedStateIn take them.
/// </summary>
public static class CharacteristicsConsts
{
	public static class RelationshipStates
	{
		public const string Aggressive = RelationshipCharacteristic.Aggressive;
		public const string Distrustful = RelationshipCharacteristic.Distrustful;
	}

	public static class DomesticatedStates
	{
		public const string Domesticated = DomesticatedCharacteristic.Domesticated;
	}
}
