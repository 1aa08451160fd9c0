/*
 * Display scale presets HD, MD and SD, valued 0 to 2.
 */
using UnityEngine;

public enum GameScale
{
	HD,
	MD,
	SD
}
