using System;
using System.Collections.Generic;
using UnityEngine;

public class Packs
{
    public List<Pack> List { get; set; }
    public float UnlockedRatio { get { throw null; } }
    public void UnlockPack(string packId) { }
}
