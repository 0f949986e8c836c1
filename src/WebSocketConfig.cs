using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fbsc2
{
    public class WebSocketConfig
    {
        public WebSocketConfig(string protocol, string host, string path, int? port, int delay) { }
    }
}
