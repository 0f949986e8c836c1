using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEvent
{
    public string Event { get; set; }
    public string ErrorType { get; set; }
}
