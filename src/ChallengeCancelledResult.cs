/// <summary>
/// A result object holding a single count, NumCancelled.
/// </summary>
public class ChallengeCancelledResult
{
	public int NumCancelled { get; set; }
}
