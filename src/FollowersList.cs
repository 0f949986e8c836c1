/*
 * Holds followers as FollowersListItem rows; the list stays null until something sets it.
 */
using System.Collections.Generic;

public class FollowersList
{
	public List<FollowersListItem> List { get; set; }
}
