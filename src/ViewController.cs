using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewController : MonoBehaviour
{
    public Accessor Accessor { get; set; }
    public void PlaySound(string triggerName) { }
}
