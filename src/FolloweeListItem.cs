/// <summary>
/// Row of a followee list, filled from a Player by FolloweesList.AddFollowee.
/// </summary>
public class FolloweeListItem
{
	public string followeeId;
	public string avatarURL;
	public string name;
	public int xp;
	public Level level;
}
