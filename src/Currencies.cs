using System;
using System.Collections.Generic;
using UnityEngine;

public class Currencies
{
    public int Soft { get; set; }
    public int Hard { get; set; }
}
