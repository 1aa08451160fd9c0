/*
 * Bonus or game-parameter option with its display grid position and Selected flag.
 */
using UnityEngine;
using Newtonsoft.Json;

public class StartBonus
{
	public string ID;
	public string Name;
	public string Description;
	public string EventID;
	public string ImageID;
	public string IconID;
	public string TextIconID;
	public int Column;
	public int Row;
	public bool Selected;
}
