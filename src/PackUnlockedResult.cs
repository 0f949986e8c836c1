/// <summary>
/// Result of unlocking a pack: the pack's id and a Currencies value.
/// </summary>
public class PackUnlockedResult
{
	public string PackId { get; set; }
	public Currencies Currency { get; set; }
}
