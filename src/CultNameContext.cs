/*
 * The places where a cult's name can be shown: map, task, map info icon, attack.
 */
using UnityEngine;

public enum CultNameContext
{
	Map,
	Task,
	MapSocietyInfoIcon,
	Attack
}
