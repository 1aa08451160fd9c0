/// <summary>
/// Serializable so Unity can store these entries inside the mapper asset's list.
/// </summary>
[System.Serializable]
public class CombatEvent
{
	public string Id;
	public string EventText;
	public float PlayerAttackModificator;    // модификаторы добавляются к шансу победы
	public float EnemyAttackModificator;
	public bool NegativeEvent;  // Пока используется только для неявного обозначения префиксов в иконках
}
