/*
 * On enable, fills topList with one FollowPosition row for each followee in
 * Accessor.Data.followeeList. On disable, it destroys those rows and shows the no-followees text
 * again. It also clears DuelsScreenController.preloaded when Duels last showed Friends, so the
 * Duels screen refetches its data.
 */
using UnityEngine;

public class FolloweeListScreenController : ScreenBaseController {

	public GameObject followeeObj;
	public GameObject topList;
	public GameObject noFolloweesText;
	
	private GameObject thisFollowee;
	private FolloweesList followeeList;
	
	public void OnEnable() {
		if(DuelsScreenController.preloaded &&
		   DuelsScreenController.lastFilter == DuelFilter.Friends) {
			// Disable preloaded as we fetch fresh data
			DuelsScreenController.preloaded = false;
		}

		// A null or empty list leaves noFolloweesText visible, since OnDisable reactivates it.
		if(Accessor.Data.followeeList == null || Accessor.Data.followeeList.List.Count == 0) {
			return;	
		} else {
			noFolloweesText.SetActive(false);

			followeeList = Accessor.Data.followeeList;

			foreach(FolloweeListItem item in followeeList.List) {
				thisFollowee = (GameObject)Instantiate(followeeObj);
				// Scale is reset after setting the parent because assigning parent keeps the world
				// scale.
				thisFollowee.transform.parent = topList.transform;
				thisFollowee.transform.localScale = new Vector3(1f, 1f, 1f);
				
				FollowPosition thisFolloweesPosition = thisFollowee.GetComponent<FollowPosition>();
				thisFolloweesPosition.playerId = Accessor.Data.player.Id;
				thisFolloweesPosition.accessor = Accessor;
				thisFolloweesPosition.followerId = item.followeeId;
				
				thisFolloweesPosition.UpdateProfileButton(item.followeeId, item.avatarURL, Accessor);
				// Rows show position 0 and an empty score.
				thisFolloweesPosition.UpdateDisplay(0, item.name, string.Empty, null, false);

				if(!Accessor.Data.fetchOtherPlayer) {
					// The follow button is updated only when fetchOtherPlayer is false, and it
					// always gets false for followees.
					thisFolloweesPosition.UpdateFollowButton(false);
				}
				
				ProfileRing ring = thisFollowee.GetComponentInChildren<ProfileRing>();
				ring.UpdateDisplay(item.xp, item.level);
			}
		}
	}
	
	public void OnDisable() {		
		// Children are copied to a list first and then destroyed.
		var children = new System.Collections.Generic.List<GameObject>();
		
		foreach (Transform child in topList.transform) {
			children.Add(child.gameObject);
		}
		
		children.ForEach(child => Destroy(child));
		
		noFolloweesText.SetActive(true);
	}
}
