using System;
using System.Collections.Generic;
using UnityEngine;

public class DirectMatch
{
    public static class EventType
    {
        public const string OPENED = "duel::opened";      // values unconstrained; must be const string (case labels)
        public const string ANSWERED = "duel::answered";
        public const string DECLINED = "duel::declined";
        public const string FINISHED = "duel::finished";
    }

    public static Dictionary<string, DirectMatch> ongoingMatches;

    public string Id { get; set; }
    public long timestamp { get; set; }
    public string packId { get; set; }
    public DirectMatchMetadata metadata { get; set; }
    public DirectMatchOpponent Opponent { get; set; }
    public MatchState matchState { get; set; }
    public DirectMatchState state { get; set; }
    public DuelStage duelStage { get; set; }
    public bool isRoundTimeout { get; set; }
    public GameObject duelItemGameObject { get; set; }
    public bool IsDirectMatchReady(string playerId) { throw null; }
    public int GetCurrentRoundForPlayer(string playerId) { throw null; }
    public int GetCorrectAnswerSequencePositionForPlayer(string playerId) { throw null; }
    public void MergeMetadata(bool flag) { }
}
