/// <summary>
/// An opponent's id, display name and avatar URL. DuelItem copies all three into a row.
/// </summary>
public class DirectMatchOpponent
{
	public string id { get; set; }
	public string name { get; set; }
	public string avatarURL { get; set; }
}
