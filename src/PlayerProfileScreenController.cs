/*
 * Fills the profile screen for the local player or for another player, as chosen by
 * Accessor.Data.fetchOtherPlayer in OnEnable. OnEnable stores the player and packs that the Update
 * methods and click handlers then read. Another player's profile shows follow or unfollow and
 * challenge buttons, while the local profile offers Facebook linking instead. Counters are built
 * from localized templates whose <NUM> and <TOTAL> markers are replaced with counts, and most
 * navigation is passed up the hierarchy by SendMessageUpwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerProfileScreenController : ScreenBaseController
{
	[Header("Player")]
	public AvatarView avatarView;
	public Image playerImage;
	public PlayerTitleController playerTitleController;
	
	[Header("Buttons")]
	public GameObject connectFacebookButton;
	public GameObject connectFacebookHiddenButton;
	public GameObject followButton;
	public GameObject unFollowButton;
	public GameObject challengeButton;

	[Header("Packs")]
	public ScrollRect bestPacksScroll;
	public Transform bestPacksContainer;

	[Header("Texts")]
	public Text packsButton;
	public Text packsSquareButtonCounter;
	public Text statsButton;
	public Text statsSquareButtonCounter;
	public Text achievementsButton;
	public Text followersSquareButtonCounter;
	public Text followeesSquareButtonCounter;

	[HideInInspector]
	public int friendsCount = 0;

	private static Dictionary<string, string> playerProfileStrings;

	Packs packs;
	Player player;
	bool isFollowing;


	#region Profile Strings
	/// <summary>
	/// Built on first access and cached statically, so the strings keep the Localizer data present
	/// at that moment for the rest of the run.
	/// </summary>
	public static Dictionary<string, string> PlayerProfileStrings {	
		get {
			if(playerProfileStrings == null)
			{
				Dictionary<string, string> dictStrings = new Dictionary<string, string>();
				dictStrings.Add("numPacks", Localizer.Instance.Get("ProfileScreen/BtnPacksText", "<NUM> PACKS"));
				dictStrings.Add("numStats", Localizer.Instance.Get("ProfileScreen/BtnStatsText", "<NUM> WINS"));
				dictStrings.Add("numAchievements", Localizer.Instance.Get("ProfileScreen/BtnAchievementsText", "<NUM> OF <TOTAL> ACHIEVEMENTS"));
				dictStrings.Add("numFriends", Localizer.Instance.Get("ProfileScreen/BtnSocialText", "<NUM> FRIENDS"));
				dictStrings.Add("noFriends", Localizer.Instance.Get("ProfileScreen/BtnSocialTextMissing", "GO MAKE SOME FRIENDS!"));
				playerProfileStrings = dictStrings;
			}

			return playerProfileStrings;
		}
	}
	#endregion
	
	public void OnEnable()
	{
		Accessor.Data.directMatchLogic = false;
		bool fetchingOtherPlayerProfile = Accessor.Data.fetchOtherPlayer;
		
		if(fetchingOtherPlayerProfile)
		{
			player = Accessor.Data.otherPlayer;
			packs = Accessor.Data.otherPlayersPacks;
			
			connectFacebookHiddenButton.SetActive(false);
			connectFacebookButton.SetActive(false);
			
			avatarView.UpdateDisplay(Accessor.Data.otherPlayer, Accessor);
			SegmentAnalytics.ShowOtherPlayerProfile();
			
			// The verified followee dictionary must already hold this player's id, since its
			// indexer is used directly.
			isFollowing = Accessor.Data.verifiedFollowee.verifiedDict[player.Id];
			followButton.SetActive(!isFollowing);
			unFollowButton.SetActive(isFollowing);
			challengeButton.SetActive(true);
		}
		else
		{
			player = Accessor.Data.player;
			packs = Accessor.Data.packs;
			
			// Both Facebook buttons show only while the local player has no linked profile.
			connectFacebookButton.SetActive(Accessor.Data.player.facebookProfile == null);
			connectFacebookHiddenButton.SetActive(Accessor.Data.player.facebookProfile == null);
			avatarView.UpdateDisplay(Accessor);
			
			followButton.SetActive(false);
			unFollowButton.SetActive(false);
			challengeButton.SetActive(false);
		}

		// These run after player and packs are chosen above, since each of them reads those
		// fields.
		UpdateFollowCounters();
		UpdateButtonCounters();
		UpdateBestPacks();
		UpdatePlayerTitle();
	}
	
	public void OnDisable()
	{
		AvatarSetter.Set(playerImage, null);
	}
	
	public void ClickPacks()
	{
		Accessor.ScreenViewManager.Show<PackChooseScreenController>();
	}
	
	public void ClickStats()
	{
		Accessor.ScreenViewManager.Show<StatsScreenController>();
	}
	
	public void ClickAchievements()
	{
		SendMessageUpwards("OpenAchievements", false);
	}
	
	public void ClickFacebook() {
		SendMessageUpwards("CreateFacebookSession");
	}
	
	public void ClickFollowers()
	{
		SendMessageUpwards("InitFetchPlayerFollowers", player.Id);
	}
	
	public void ClickFollowees()
	{
		SendMessageUpwards("InitFetchPlayerFollowees", player.Id);
	}
	
	public void ClickFollowButton()
	{
		GameManager.FollowPlayer(player.Id, gameObject);
		// The local followee list is updated in the same call as the follow request.
		Accessor.Data.followeeList.AddFollowee(player);
	}
	
	public void ClickUnFollowButton()
	{
		GameManager.UnFollowPlayer(player.Id, gameObject);
		Accessor.Data.followeeList.RemoveFollowee(player);
	}
	
	public void ClickChallenge()
	{
		SendMessageUpwards("SendDuel", player);
	}
	
	public void UpdateFollowButton(bool followIsActive)
	{
		followButton.SetActive(followIsActive);
		unFollowButton.SetActive(!followIsActive);
	}
	
	private void UpdateBestPacks()
	{
		List<Pack> filteredList = packs.List.FilteredByUnlocked().FilteredByXP();
		
		for(int i = 0; i < bestPacksContainer.childCount; i++)
		{
			Transform packTransform = bestPacksContainer.GetChild(i);
			
			// A slot is hidden when the filtered list has run out or when its pack has 0 XP. The
			// first slot is the exception and shows even at 0 XP, so XP values [50, 0, 0] across
			// five slots show only slot 0.
			if(i >= filteredList.Count || (filteredList[i].XP == 0 && i != 0))
			{
				packTransform.gameObject.SetActive(false);				
			}
			else
			{
				packTransform.gameObject.SetActive(true);

				PackDisplayController packController = packTransform.GetComponent<PackDisplayController>();
				packController.Pack = filteredList[i];
			}
		}
		
		// Resets the strip to its left edge after filling.
		bestPacksScroll.horizontalNormalizedPosition = 0;
	}
	
	private void UpdatePlayerTitle()
	{
		// Only the first returned title is displayed; a null or empty result hides the title.
		Achievement[] playerTitles = Accessor.Data.allAchievements.GetPlayerTitles(player.Achievements);
		
		if(playerTitles == null || playerTitles.Length == 0)
		{
			playerTitleController.gameObject.SetActive(false);
			return;
		}
		
		playerTitleController.gameObject.SetActive(true);
		playerTitleController.Apply(Accessor, playerTitles[0]);
	}
	
	private void UpdateFollowCounters() {		
		followersSquareButtonCounter.text = player.followers.ToString();
		followeesSquareButtonCounter.text = player.followees.ToString();
	}
	
	private void UpdateButtonCounters()
	{
		// Only unlocked packs are counted, and the count appears on both the wide button and the
		// square counter.
		string numPacks = packs.List.FilteredByUnlocked().Count.ToString();
		string numWins = player.Stats.Overall.Wins.ToString();
		int numAchievements = 0;
		
		// Without an achievement list the count stays 0.
		if(player.Achievements != null)
		{
			numAchievements = Accessor.Data.allAchievements.GetPlayerAchievements(player.Achievements).Length;
		}
		
		packsButton.text = PlayerProfileStrings["numPacks"].Replace("<NUM>", numPacks);
		packsSquareButtonCounter.text = numPacks;
		
		statsButton.text = PlayerProfileStrings["numStats"].Replace("<NUM>", numWins);
		statsSquareButtonCounter.text = numWins;
		
		string numAchievementsString = PlayerProfileStrings["numAchievements"];
		numAchievementsString = numAchievementsString.Replace("<NUM>",  numAchievements.ToString());
		// E.g. the default template with 3 earned of 20 gives "3 OF 20 ACHIEVEMENTS".
		numAchievementsString = numAchievementsString.Replace("<TOTAL>", Accessor.Data.allAchievements.achievementsList.Count.ToString());
		
		achievementsButton.text = numAchievementsString;
	}
}
