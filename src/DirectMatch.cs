using System.Collections.Generic;
using System.Linq;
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

	DirectMatchMetadata.PlayerEntry Other(string playerId) { return metadata.players.Values.First(e => e.id != playerId); }

	/// <summary>
	/// Turn rule shared with Match: with a rounds answered by the player and b by the other, the
	/// player may play round a+1 when b > a, or when b == a and the player opens round a+1 (the
	/// creator opens odd rounds).
	/// </summary>
	public static bool IsTurnOf(bool isCreator, int a, int b, int roundCount)
	{
		if (a >= roundCount) return false;
		if (b != a) return b > a;
		return isCreator == ((a + 1) % 2 == 1);
	}

	public bool IsDirectMatchReady(string playerId)
	{
		if (matchState == MatchState.DECLINED || matchState == MatchState.FINISHED) return false;
		return IsTurnOf(playerId == metadata.creatorId, metadata.players[playerId].answered, Other(playerId).answered, RoundCount);
	}

	public int GetCurrentRoundForPlayer(string playerId)
	{
		return System.Math.Min(metadata.players[playerId].answered + 1, RoundCount);
	}

	// Position in the correct-answer sound sequence: the player's correct answers so far.
	public int GetCorrectAnswerSequencePositionForPlayer(string playerId)
	{
		return metadata.players[playerId].correct;
	}

	/// <summary>
	/// Takes the logged-in player's state, the opponent and the opponent's turn timeout from
	/// metadata; an ongoing duel is registered in ongoingMatches when addToOngoing.
	/// </summary>
	public void MergeMetadata(bool addToOngoing)
	{
		string me = Accessor.instance.Data.player.Id;
		var other = Other(me);
		state = metadata.players[me].state;
		Opponent = new DirectMatchOpponent { id = other.id, name = other.name, avatarURL = other.avatarURL };
		isRoundTimeout = other.timedOut;
		if (addToOngoing && (matchState == MatchState.OPENED || matchState == MatchState.ACCEPTED))
		{
			ongoingMatches[Opponent.id] = this;
		}
	}
}
