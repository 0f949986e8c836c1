using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionRewards : HasRewards
{
    public Player Player { get; set; }
}
