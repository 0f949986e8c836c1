using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class TimeTools
{
    public static long UtcNow() { throw null; }
}
