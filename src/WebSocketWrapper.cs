using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fbsc2
{
    public class WebSocketWrapper
    {
        public WebSocketWrapper(WebSocketConfig config) { }
        public bool isLoggedIn;
        public string LastCommand { get { throw null; } }
        public void RegisterEvents(Action<object> onOpen, Action<object> onMessage, Action<object> onClose, Action<object> onError, Action<object> onPingTimeout) { }
        public void Connect() { }
        public void Disconnect() { }
        public void Destroy() { }
        public void RunCommand(string command, bool flag = false) { }
    }
}
