using System;
using System.Collections.Generic;
using UnityEngine;

public enum DirectMatchState
{
    UNDEFINED,   // needed only if GameManager.cs:1600 is mended to DirectMatchState.UNDEFINED
    Invited,
    notStarted
}
