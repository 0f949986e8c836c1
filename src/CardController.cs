using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardController : MonoBehaviour
{
    public int RoundNumber;
    public Question question;
    public MatchScreenController MatchCtrl;
    public BackgroundMatchController BackgroundMatchCtrl;
    public TopBarController TopBarCtrl;
    public void PrepareCard() { }
    public void DecrementTimer(int seconds) { }
    public bool IsTimedOut() { throw null; }
    public void OpponentAnsweredCorrectly() { }
    public void OpponentAnsweredIncorrectly() { }
    public void ShowWaitingForOpponent() { }
    public void HideWaitingForOpponent() { }
    public void ShowOpponentDisconnected() { }
    public void HideOpponentDisconnected() { }
}
