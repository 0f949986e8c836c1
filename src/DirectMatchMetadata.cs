using System.Collections.Generic;

public class DirectMatchMetadata
{
	public string creatorId { get; set; }
	public Dictionary<string, PlayerEntry> players { get; set; }

	/// <summary>
	/// One player's side of a duel.
	/// </summary>
	public class PlayerEntry
	{
		public string id { get; set; }
		public string name { get; set; }
		public string avatarURL { get; set; }
		public DirectMatchState state { get; set; }
		public int answered { get; set; }
		public int correct { get; set; }
		// It is this player's turn and the round timeout has passed.
		public bool timedOut { get; set; }
	}
}
