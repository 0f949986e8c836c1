using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class W3WrapperConfig
{
    public W3WrapperConfig(string protocol, string host, string path, int? port, Dictionary<string, string> headers) { }
}
