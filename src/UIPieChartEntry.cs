using UnityEngine;

/// <summary>
/// One slice of a UIPieChart: its value, colour and sprite.
/// </summary>
public class UIPieChartEntry
{
	public float value;
	public Color color;
	public Sprite sprite;

	public UIPieChartEntry(float value, Color color, Sprite sprite)
	{
		this.value = value;
		this.color = color;
		this.sprite = sprite;
	}
}
