using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPieChartEntry
{
    public UIPieChartEntry(float value, Color color, Sprite sprite) { }
}
