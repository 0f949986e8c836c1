/// <summary>
/// A result object holding only the packId string.
/// </summary>
public class ChallengeCreatedResult
{
	public string packId { get; set; }
}
