using UnityEngine;



// An enum used to select the wrap mode
public enum eWrapMode
{
	/// <summary>
	/// Members take implicit values from 0, so the first is the default.
	/// </summary>
	ONCE,
	LOOP
}

// An enum used to select the orientation mode
public enum eOrientationMode
{
	NODE,
	TANGENT
}

// An enum used to set the mode of the end points so that it can be enforced when the points are set
public enum eEndPointsMode
{
	AUTO,
	AUTOCLOSED,
	EXPLICIT
}
