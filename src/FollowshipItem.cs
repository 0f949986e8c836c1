/// <summary>
/// One follow link: follower id and followee id, plus whatever HasRewards adds.
/// </summary>
public class FollowshipItem : HasRewards
{
	public string followeeId;
	public string followerId;
}
