using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Localizer
{
    public delegate void UpdateLocalizationHandler();
    public static Localizer Instance { get { throw null; } }
    public event UpdateLocalizationHandler updateLocalizationEvent;
    public string Get(string key, string defaultValue) { throw null; }
    public void ApplyData(Dictionary<string, string> data) { }
}
