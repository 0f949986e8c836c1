using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Wait
{
    public static void Run(float seconds, Action action) { }
}
