using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPieChart : MonoBehaviour
{
    public void Run(List<UIPieChartEntry> entries, bool forceUpdate) { }
}
