using System;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
    public int Number { get; set; }
    public int XP { get; set; }
    public int NextLevelXP { get; set; }
}
