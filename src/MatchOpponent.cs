/// <summary>
/// The opponent's side of a match result (same keys as the player's own result).
/// </summary>
public class MatchOpponent : MatchEndedResult
{
}
