using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameCommand
{
    public const string UPDATE_PLAYER = "UPDATE_PLAYER";
    public const string CREATE_SESSION = "CREATE_SESSION";
}
