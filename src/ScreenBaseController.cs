using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenBaseController : ViewController
{
    public float ScreenEnabledTime { get { throw null; } }
    public virtual void OnBackgrounded() { }
    public virtual void OnForegrounded(int? backgroundedSecs) { }
}
