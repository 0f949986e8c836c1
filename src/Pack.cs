using System;
using System.Collections.Generic;
using UnityEngine;

public class Pack
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Image { get; set; }
    public Level Level { get; set; }
    public int XP { get; set; }
    public bool IsOwned { get; set; }
    public bool IsLocalised { get; set; }
    public int SoftCurrencyPrice { get; set; }
    public int HardCurrencyPrice { get; set; }
    public string MergedDescription { get { throw null; } }
    public string LeaderboardId { get; set; }
}
