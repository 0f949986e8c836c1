/// <summary>
/// A bot opponent from bots.json.
/// </summary>
public class Bot
{
	public string Id { get; set; }
	public string Name { get; set; }

	public override string ToString() { return "Bot " + Id + " (" + Name + ")"; }
}
