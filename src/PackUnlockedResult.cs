using System;
using System.Collections.Generic;
using UnityEngine;

public class PackUnlockedResult
{
    public string PackId { get; set; }
    public Currencies Currency { get; set; }
}
