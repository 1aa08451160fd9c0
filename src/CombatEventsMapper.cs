/*
 * Unity asset, creatable from the Create menu, holding a list of combat events.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "CombatEventsMapper")]
public class CombatEventsMapper : ScriptableObject
{
	public List<CombatEvent> CombatEvents;
}
