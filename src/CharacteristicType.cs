/*
 * Kinds of characteristic with fixed, non-contiguous numeric values; 0 matches no member.
 */
using UnityEngine;

public enum CharacteristicType
{
	Relationship = 1,
	Danger = 2,
	Infectiousness = 6,
	Lethality = 7,
	Domesticated = 14,
	CityBinded = 15
}
