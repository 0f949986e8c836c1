/*
 * Keeps followed players as FolloweeListItem rows, with at most one row per player id.
 */
using System.Collections.Generic;

public class FolloweesList
{
	public List<FolloweeListItem> List { get; set; } = new List<FolloweeListItem>();

	public void AddFollowee(Player player)
	{
		// A player already listed is left as it is, so its stored name, XP and level are not
		// refreshed.
		if (List.Exists(i => i.followeeId == player.Id)) return;
		// The fields take what the Player returns at this call.
		List.Add(new FolloweeListItem { followeeId = player.Id, name = player.Name, avatarURL = player.avatarURL, xp = player.XP, level = player.Level });
	}

	public void RemoveFollowee(Player player)
	{
		// Removes every row with this id; an id that isn't listed changes nothing.
		List.RemoveAll(i => i.followeeId == player.Id);
	}
}
