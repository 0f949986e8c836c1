using System;
using System.Collections.Generic;
using UnityEngine;

public class Match
{
    public string Id { get; set; }
    public string packId { get; set; }
    public Dictionary<string, int> Score { get; set; }
    public Dictionary<string, Player> Participants { get; set; }
    public Dictionary<int, Question> Questions { get; set; }
    public int GetRoundNumber(string playerId) { throw null; }
    public int GetPlayerScoreForRounds(string playerId, int roundNum) { throw null; }
    public GameState GetRoundState(string playerId, string opponentId, bool directMatchLogic) { throw null; }
    public Question GetQuestion(int roundNum) { throw null; }
    public Answer GetAnswer(string playerId, int roundNum) { throw null; }
    public bool IsDirectMatchReady(string playerId) { throw null; }
}
