using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoreUpdate
{
    public int RoundNum { get; set; }
    public int ChoiceNum { get; set; }
}
