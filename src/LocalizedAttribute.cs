using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AttributeUsage(AttributeTargets.Field)]
public class LocalizedAttribute : Attribute
{
    public LocalizedAttribute(string key) { }
}
