using System;
using System.Collections.Generic;
using UnityEngine;

public class StatsFields
{
    public int DaysPlayed { get; set; }
    public int SoftCurrencyGained { get; set; }
    public int HardCurrencyGained { get; set; }
    public int Wins { get; set; }
    public int Losses { get; set; }
    public int Draws { get; set; }
    public int MatchCount { get; set; }
    public string WinPercentString { get { throw null; } }
    public int CorrectAnswers { get; set; }
    public int IncorrectAnswers { get; set; }
    public int AnswerCount { get; set; }
    public float CorrectAnswerRatio { get { throw null; } }
}
