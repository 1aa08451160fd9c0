/// <summary>
/// Exposes each CharacteristicType as a bool property, plus a check of that characteristic against
/// a state string, and Has for testing by enum value.
/// </summary>
public interface ICharacteristicCollection
{
	bool Relationship
	{
		get;
	}

	bool RelationshipStateIn(string state);

	bool Danger
	{
		get;
	}

	bool DangerStateIn(string state);

	bool Infectiousness
	{
		get;
	}

	bool InfectiousnessStateIn(string state);

	bool Lethality
	{
		get;
	}

	bool LethalityStateIn(string state);

	bool Domesticated
	{
		get;
	}

	bool DomesticatedStateIn(string state);

	bool CityBinded
	{
		get;
	}

	bool CityBindedStateIn(string state);

	bool Has(CharacteristicType type);
}
