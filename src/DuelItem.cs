using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DuelItem : MonoBehaviour
{
    public void Init(Accessor accessor, DirectMatch match) { }
    public void Init(Accessor accessor, string playerId, string avatarUrl, string playerName) { }
}
