using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class W3Wrapper
{
    public static W3WrapperConfig Config { get; set; }
    public static void Run(string url, Action<WWW> callback) { }
    public static void RunWithConfig(string path, Action<WWW> callback) { }
    public static void RunWithConfig(string path, string postData, Action<WWW> callback) { }
}
