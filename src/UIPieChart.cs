using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A plain pie: one radially filled Image per entry, child i filled to the share of entries i..n-1,
/// each drawn over the previous one, so every entry shows its own share. An all-zero chart fills
/// nothing.
/// </summary>
public class UIPieChart : MonoBehaviour
{
	private readonly List<Image> slices = new List<Image>();
	private float[] lastValues;

	public void Run(List<UIPieChartEntry> entries, bool forceUpdate)
	{
		float[] values = entries.ConvertAll(e => e.value).ToArray();
		if (!forceUpdate && lastValues != null && lastValues.SequenceEqual(values)) return;
		lastValues = values;

		float total = 0f;
		foreach (float v in values) total += v;

		float remaining = total;
		for (int i = 0; i < entries.Count; i++)
		{
			if (i == slices.Count)
			{
				var go = new GameObject("Slice" + i);
				go.transform.SetParent(transform, false);
				slices.Add(go.AddComponent<Image>());
			}
			Image slice = slices[i];
			slice.gameObject.SetActive(true);
			slice.sprite = entries[i].sprite;
			slice.color = entries[i].color;
			slice.fillAmount = total > 0f ? remaining / total : 0f;
			remaining -= values[i];
		}
		for (int i = entries.Count; i < slices.Count; i++)
		{
			slices[i].gameObject.SetActive(false);
		}
	}
}
