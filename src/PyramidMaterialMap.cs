/*
 * Picks a material by form and finish: "right_pyramid" uses ForTruePyramid, other forms
 * ForStepPyramid.
 */
using System;
using UnityEngine;

[Serializable]
public class PyramidMaterialMap
{
	public Material[] ForStepPyramid = new Material[0];

	public Material[] ForTruePyramid = new Material[0];

	public Material GetMaterialFor(string formId, string finishId)
	{
		Material[] array = ((!(formId == "right_pyramid")) ? ForStepPyramid : ForTruePyramid);
		// "none" maps to slot 0, "white_stone" to 1, any other finish to 2.
		if (finishId == "none")
		{
			return array[0];
		}
		if (finishId == "white_stone")
		{
			return array[1];
		}
		return array[2];
	}
}
