/*
 * Leaderboard screen for the selected pack. On enable it fills the title, pack image and name. If
 * a leaderboard exists and leaderboardFetched is false, it rebuilds the rows with tie-aware
 * positions and then sets the flag. The player's own row is filled by
 * UpdatePlayerLeaderboardsPosition or hidden by HideLeaderboardPosition. ClickShare switches to
 * the share layout: it removes the rows and clears the flag so the next enable rebuilds them,
 * hides the profile bar, scrolls to the top and sends PrepareShare.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LeaderboardsScreenController : ScreenBaseController {

	public ScrollRect scrollRect;
	
	public GameObject leaderboardObj;
	public GameObject topList;
	public Text globalTopText;
	public Text season;
	
	[Header("Pack")]
	public Image packImage;
	public Sprite placeholderPackImage;
	public Text packName;
	
	[Header("Player")]
	public Image playerProfileImage;
	public GameObject playerLeaderboardObj;
	public LeaderboardsPosition playerLeaderboardsPosition;
	
	[Header("Dynamic")]
	public GameObject shareButton;
	public GameObject shareWatermarks;
	public GameObject globalTopTen;
	public GameObject noData;

	[Localized("Leaderboards/GlobalTop")]
	public const string STR_GLOBAL_TOP = "GLOBAL TOP <NUM>";
	
	[Localized("Leaderboards/Season")]
	private const string LEADERBOARD_SEASON = "Leaderboard for <MONTH> <YEAR>";
	
	private static Dictionary<string, string> leaderboardsStrings;
	/// <summary>
	/// Built on first access and kept statically, so the strings are not re-read after a language
	/// change.
	/// </summary>
	public static Dictionary<string, string> LeaderboardsStrings {
		get {
			if(leaderboardsStrings == null)
				leaderboardsStrings = new Dictionary<string, string>() {
					{"GlobalTop", Localizer.Instance.Get("Leaderboards/GlobalTop", STR_GLOBAL_TOP)},
					{"Season", Localizer.Instance.Get("Leaderboards/Season", LEADERBOARD_SEASON)}
			};
			
			return leaderboardsStrings;
		}
	}

	private string globalTopStringCache;

	private string LeaderboardSeasonCache {
		get {
			if (leaderboardSeasonCache == null) {
				leaderboardSeasonCache = Localizer.Instance.Get("Leaderboards/Season", string.Empty);
			}

			return leaderboardSeasonCache;
		}
	}
	private string leaderboardSeasonCache;

	private Leaderboard leaderboard;
	private GameObject thisLeaderboard;
	private Pack pack;
	
	public void OnEnable() {
		
		// <NUM> is replaced by the top amount, e.g. 10 gives "GLOBAL TOP 10".
		globalTopText.text = LeaderboardsStrings["GlobalTop"].Replace("<NUM>", Accessor.Data.leaderboardsTopAmount.ToString());
		
		SegmentAnalytics.ShowLeaderboards();
		
		pack = Accessor.Data.selectedPack;
		
		// The placeholder is set first so the previous pack's sprite is not shown while the new
		// one loads.
		packImage.sprite = this.placeholderPackImage;
		TextureCache.GetAndApplyPackSpriteToImage(pack.Image, packImage);
		packName.text = pack.Name;
		shareWatermarks.SetActive(false);
		
	
		// A true leaderboardFetched keeps the rows already built and skips the rebuild.
		if (Accessor.Data.leaderboard != null && !Accessor.Data.leaderboardFetched) {
			
			KillChildren();
			
			leaderboard = Accessor.Data.leaderboard;

			// Fills both tokens, e.g. month "May" and year 2016 give "Leaderboard for May 2016".
			season.text = LeaderboardsStrings["Season"].Replace("<MONTH>", leaderboard.seasonMonth).Replace("<YEAR>", leaderboard.seasonYear.ToString());

			if (leaderboard.List.Count != 0) {

				noData.SetActive (false);
				globalTopTen.SetActive(true);
				
				int leaderboardsPos = 0;
				int visPos = 0;
				// Tied ratings share a position: ratings 900, 900, 850 show as 1, 1, 3, since
				// leaderboardsPos counts every row but visPos only moves when the rating changes.
				int ratingCache = int.MinValue;
				
				foreach (LeaderboardsPlayer item in leaderboard.List) {
					
					leaderboardsPos += 1;
					
					if (item.rating != ratingCache) {
						// properly icremented for equal ratings
						visPos = leaderboardsPos; 
					}
					
					ratingCache = item.rating;
					
					thisLeaderboard = (GameObject)Instantiate(leaderboardObj);
					thisLeaderboard.transform.parent = topList.transform;
					thisLeaderboard.transform.localScale = new Vector3(1f, 1f, 1f);
					
					LeaderboardsPosition thisLeaderboardsPosition = thisLeaderboard.GetComponent<LeaderboardsPosition>();
					thisLeaderboardsPosition.UpdateDisplay(visPos, item.Name, item.rating.ToString(), null, false);

					thisLeaderboardsPosition.UpdateProfileButton(item.Id, Accessor);

					thisLeaderboardsPosition.UpdatePieChart(item.win, item.loss, item.draw);
				}
			} else {
				globalTopTen.SetActive(false);
				noData.SetActive (true);
			}

			// Set in both branches, so an empty leaderboard is also not rebuilt until the flag is
			// cleared.
			Accessor.Data.leaderboardFetched = true;
		}
	}

	/// <summary>
	/// Copies the children into a list, then destroys each one.
	/// </summary>
	private void KillChildren() {
		var children = new List<GameObject>();
		
		foreach (Transform child in topList.transform) {
			children.Add(child.gameObject);
		}
		
		children.ForEach(child => Destroy(child));
	}
	
	private void OnDisable() {

	}

	public void HideLeaderboardPosition() {
		playerLeaderboardObj.SetActive(false);
		shareButton.SetActive(false);
	}
	
	public void UpdatePlayerLeaderboardsPosition(string username, string score) {
		playerLeaderboardObj.SetActive(true);
		// Sharing is offered only with a Facebook profile.
		shareButton.SetActive(Accessor.Data.player.facebookProfile != null);

		Accessor.Data.player.GetProfilePicture(delegate(Sprite s) {
			AvatarSetter.Set(playerProfileImage, s);
		});

		// The position shown comes from Accessor.Data.leaderboardPosition, not from the arguments.
		playerLeaderboardsPosition.UpdateDisplay(Accessor.Data.leaderboardPosition, username, score, null, true);
		playerLeaderboardsPosition.UpdateProfileButton(Accessor.Data.player.Id, Accessor);
	}

	public void ClickShare() {
		shareButton.SetActive(false);
		globalTopTen.SetActive(false);
		shareWatermarks.SetActive(true);

		KillChildren();

		// Cleared because the rows were just destroyed; the next OnEnable rebuilds them.
		Accessor.Data.leaderboardFetched = false;

		ProfileBarController.Hide();
		// A value of 1 scrolls the view to the top.
		scrollRect.verticalNormalizedPosition = 1;

		ShareMaster.shareType = ShareMaster.ShareTypes.Leaderboard;
		gameObject.SendMessageUpwards("PrepareShare");
	}
}
