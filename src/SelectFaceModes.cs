/*
 * Stores the parameters of a face preset: two colours, paired morph amounts for each feature, and
 * the dresses to load with it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectFaceModes
{
	public SelectFaceModeColor hairColor;
	/// <summary>
	/// Each colour's colorValue is read in the 0–255 range and divided by 255 when applied;
	/// progressValue is copied straight into the slider.
	/// </summary>
	public SelectFaceModeColor skinColor;
	/// <summary>
	/// The morph values come in opposing pairs; each pair drives two morph channels and is folded
	/// into a single slider position.
	/// </summary>
	public float faceLitte;
	public float faceBig;
	public float eyeUp;
	public float eyeDown;
	public float eyeWidth;
	public float eyeNarrow;
	public float noseUp;
	public float noseDown;
	public float noseWidth;
	public float noseNarrow;
	public float noseHigh;
	public float noseLow;
	public float mouthThick;
	public float mouthThin;
	public float mouthWidth;
	public float mouthNarrow;
	public float chinLong;
	public float chinShort;
	
	/// <summary>
	/// Passed as-is to the dress controller to prepare the preset's dresses.
	/// </summary>
	public Dictionary<string, string> designDresses;
}

public class SelectFaceModeColor
{
	public float progressValue;
	public Color colorValue;
	
	public SelectFaceModeColor(float pProgressValue, Color pColorValue)
	{
		colorValue = pColorValue;
		progressValue = pProgressValue;
	}
}
