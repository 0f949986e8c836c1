public class FollowersListItem
{
	public string followerId;
	public string avatarURL;
	public string name;
	public bool friend;   // the player follows this follower back
	public int xp;
	public Level level;
}
