using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotsManager
{
    public static BotsManager Instance { get { throw null; } }
    public double CorrectAnswerPct { get { throw null; } }
    public void Init(string json) { }
    public bool IsBot(string playerId) { throw null; }
    public int ChallengeTimeoutSecs() { throw null; }
    public Bot NextBot() { throw null; }
}
