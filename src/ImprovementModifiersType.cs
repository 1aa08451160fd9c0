/// <summary>
/// Kinds of improvement modifier: cost, rent or bonus.
/// </summary>
public enum ImprovementModifiersType
{
	Cost,
	Rent,
	Bonus
}
