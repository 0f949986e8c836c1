using System;
using System.Collections.Generic;
using UnityEngine;

public class Reward
{
    public int IntValue { get; set; }
    public string StringValue { get; set; }
}
