using UnityEngine;

/// <summary>
/// Holds the min and max bounds for the inspector slider on the tagged field.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class MinMaxSliderAttribute : PropertyAttribute
{
	public readonly float min;
	public readonly float max;

	public MinMaxSliderAttribute(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}
