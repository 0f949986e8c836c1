using System;
using System.Collections.Generic;
using UnityEngine;

public class GameError
{
    public static class Types
    {
        public const string HTTP_ERROR = "HTTP_ERROR";
        public const string WS_ERROR = "WS_ERROR";
    }
    public GameError(string command, string errorType, string message) { }
    public string Command { get; set; }
    public string ErrorType { get; set; }
}
