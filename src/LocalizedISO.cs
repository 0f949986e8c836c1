using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LocalizedISO
{
    public static string Code { get { throw null; } }
}
