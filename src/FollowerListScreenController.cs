/*
 * On enable, fills topList with one FollowPosition row for each follower in
 * Accessor.Data.followersList. On disable, it destroys those rows and shows the no-followers text
 * again.
 */
using UnityEngine;

public class FollowerListScreenController : ScreenBaseController {

	public GameObject followerObj;
	public GameObject topList;
	public GameObject noFollowersText;

	private GameObject thisFollower;
	private FollowersList followersList;

	public void OnEnable() {

		// A null or empty list leaves noFollowersText visible, since OnDisable reactivates it.
		if (Accessor.Data.followersList == null || Accessor.Data.followersList.List.Count == 0) {
			return;
		} else {

			noFollowersText.SetActive (false);

			followersList = Accessor.Data.followersList;
	
			foreach (FollowersListItem item in followersList.List) {
				thisFollower = (GameObject)Instantiate(followerObj);
				// Scale is reset to 1 after parenting because assigning parent keeps the world
				// scale.
				thisFollower.transform.parent = topList.transform;
				thisFollower.transform.localScale = new Vector3(1f, 1f, 1f);
		
				FollowPosition thisFollowersPosition = thisFollower.GetComponent<FollowPosition>();
				thisFollowersPosition.playerId = Accessor.Data.player.Id;
				thisFollowersPosition.accessor = Accessor;
				thisFollowersPosition.followerId = item.followerId;
		
				thisFollowersPosition.UpdateProfileButton(item.followerId, item.avatarURL, Accessor);
				thisFollowersPosition.UpdateDisplay(0, item.name, string.Empty, null, false);

				if(!Accessor.Data.fetchOtherPlayer) {
					// Gets !item.friend, so followers who are not already friends get true;
					// skipped when fetchOtherPlayer is set.
					thisFollowersPosition.UpdateFollowButton(!item.friend);
				}

				ProfileRing ring = thisFollower.GetComponentInChildren<ProfileRing>();
				ring.UpdateDisplay(item.xp, item.level);
			}
		}
	}

	public void OnDisable() {		
		// Children are collected before destroying, and the empty text is restored for the next
		// enable.
		var children = new System.Collections.Generic.List<GameObject>();
		
		foreach (Transform child in topList.transform) {
			children.Add(child.gameObject);
		}
		
		children.ForEach(child => Destroy(child));

		noFollowersText.SetActive(true);
	}
}
