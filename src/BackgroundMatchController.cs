using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundMatchController : MonoBehaviour
{
    public enum AnimationType { Positive, Negative, Reset }
    public void Animate(AnimationType type) { }
}
