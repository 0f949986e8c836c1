/// <summary>
/// Wraps one FollowshipItem, a follower and followee pair.
/// </summary>
public class Followship
{
	public FollowshipItem followshipItem;
}
