using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A duel, played turn by turn. The server sends both players' sides in metadata.players;
/// MergeMetadata fills state, Opponent and isRoundTimeout for the logged-in player.
/// </summary>
public class DirectMatch
{
	public static class EventType
	{
		public const string OPENED = "duel::opened";
		public const string ANSWERED = "duel::answered";
		public const string DECLINED = "duel::declined";
		public const string FINISHED = "duel::finished";
	}

	// Ongoing (opened or accepted) duels keyed by opponent id.
	public static Dictionary<string, DirectMatch> ongoingMatches = new Dictionary<string, DirectMatch>();

	public string Id { get; set; }   // also the id of its match
	public long timestamp { get; set; }
	public string packId { get; set; }
	public int Rounds { get; set; }
	public DirectMatchMetadata metadata { get; set; }
	public MatchState matchState { get; set; }
	public DirectMatchOpponent Opponent { get; set; }
	public DirectMatchState state { get; set; }
	public bool isRoundTimeout { get; set; }
	[JsonIgnore] public DuelStage duelStage { get; set; }
	[JsonIgnore] public GameObject duelItemGameObject { get; set; }

	int RoundCount { get { return Rounds > 0 ? Rounds : 5; } }

	DirectMatchMetadata.PlayerEntry Entry(string playerId)
	{
		DirectMatchMetadata.PlayerEntry e;
		return playerId != null && metadata != null && metadata.players != null && metadata.players.TryGetValue(playerId, out e) ? e : null;
	}

	string OtherId(string playerId)
	{
		if (metadata == null || metadata.players == null) return null;
		foreach (var id in metadata.players.Keys) if (id != playerId) return id;
		return null;
	}

	int Answered(string playerId)
	{
		var e = Entry(playerId);
		return e == null ? 0 : e.answered;
	}

	/// <summary>Turn rule shared with Match: with a rounds answered by the player and b by the other, the player may play round a+1 when b > a, or when b == a and the player opens round a+1 (the creator opens odd rounds).</summary>
	public static bool IsTurnOf(bool isCreator, int a, int b, int roundCount)
	{
		if (a >= roundCount) return false;
		if (b != a) return b > a;
		return isCreator == ((a + 1) % 2 == 1);
	}

	public bool IsDirectMatchReady(string playerId)
	{
		if (matchState == MatchState.DECLINED || matchState == MatchState.FINISHED) return false;
		string creator = metadata == null ? null : metadata.creatorId;
		return IsTurnOf(playerId == creator, Answered(playerId), Answered(OtherId(playerId)), RoundCount);
	}

	public int GetCurrentRoundForPlayer(string playerId)
	{
		return System.Math.Min(Answered(playerId) + 1, RoundCount);
	}

	// Position in the correct-answer sound sequence: the player's correct answers so far.
	public int GetCorrectAnswerSequencePositionForPlayer(string playerId)
	{
		var e = Entry(playerId);
		return e == null ? 0 : e.correct;
	}

	/// <summary>Takes the logged-in player's state, the opponent and the opponent's turn timeout from metadata; an ongoing duel is registered in ongoingMatches when addToOngoing.</summary>
	public void MergeMetadata(bool addToOngoing)
	{
		string me = Accessor.instance.Data.player.Id;
		var mine = Entry(me);
		var other = Entry(OtherId(me));
		state = mine == null ? DirectMatchState.UNDEFINED : mine.state;
		if (other != null)
		{
			Opponent = new DirectMatchOpponent { id = other.id ?? OtherId(me), name = other.name, avatarURL = other.avatarURL };
			isRoundTimeout = other.timedOut;
		}
		if (addToOngoing && Opponent != null && (matchState == MatchState.OPENED || matchState == MatchState.ACCEPTED))
		{
			ongoingMatches[Opponent.id] = this;
		}
	}

	public override string ToString() { return "DirectMatch " + Id + " (" + matchState + ", " + state + ")"; }
}
