using System;
using System.Collections.Generic;
using UnityEngine;

public class HasRewards   // class or interface; only .Rewards is read
{
    public Dictionary<string, Dictionary<string, Reward>> Rewards { get; set; }
}
