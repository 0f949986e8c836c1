using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A plain pie: one radially filled Image per entry, child i filled to the share of entries i..n-1,
/// each drawn over the previous one, so every entry shows its own share. An all-zero chart fills
/// nothing. Every Run redraws (forceUpdate changes nothing).
/// </summary>
public class UIPieChart : MonoBehaviour
{
	private readonly List<Image> slices = new List<Image>();

	public void Run(List<UIPieChartEntry> entries, bool forceUpdate)
	{
		float total = 0f;
		foreach (var e in entries) total += e.value;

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
			remaining -= entries[i].value;
		}
		for (int i = entries.Count; i < slices.Count; i++)
		{
			slices[i].gameObject.SetActive(false);
		}
	}
}
