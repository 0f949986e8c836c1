/*
 * Drives sharing through static state. Callers set shareType, shareText and the preview.
 * GetSharePreview requests a short link if none exists and starts a coroutine that waits for that
 * link, and for wins also waits for pending image callbacks. The coroutine then captures the
 * screen as a centred square texture and opens the share overlay. Share posts to Facebook either
 * the invite dictionary with the link or the text with the preview. ShowNextRewardOverlayOrClose
 * uses up pending rewards in rewardItems order and shows the overlay that matches the first usable
 * one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShareMaster : MonoBehaviour 
{
	public enum SharePlatforms {Facebook, Twitter, Instagram, Mail};

	public enum ShareTypes {Win, Pack, Leaderboard, Invite, InviteAccepted};
	

	/// <summary>
	/// Must be assigned before InviteStrings or any method here is used, since all of them read
	/// data or overlays through it.
	/// </summary>
	public static Accessor Accessor;

	public static string shareText = string.Empty;
	public static ShareTypes shareType;
	public static SharePlatforms sharePlatform;
	public static string actionToReport;
	public ScreenshotFlash screenshotFlash;
	public BranchSession branch;

	static Dictionary<string, string> _inviteStrings;
	/// <summary>
	/// Built only once, on first access, so the reward number substituted for &lt;NUM&gt; is the
	/// value at that moment, and later changes are not reflected.
	/// </summary>
	public static Dictionary<string, string> InviteStrings
	{
		get
		{
			if(_inviteStrings == null)
			{
				_inviteStrings = new Dictionary<string, string>
				{
					{"message", string.Empty},
					{"name", Localizer.Instance.Get("Invite/Facebook/name", "LanriLix Quiz")},
					{"caption", string.Empty},
					{"description", Localizer.Instance.Get("Invite/Facebook/description", "Play LanriLix now and get <NUM> NuCoins!").Replace("<NUM>", Accessor.Data.GetRewardForAction("INVITATION_ACCEPTED"))},
					{"pictureUrl", "https://cdn.example/config/shareicon.png"}
				};
			}
			
			return _inviteStrings;
		}
	}


	public static bool shareSuccess = false;
	
	public static Texture2D sharePreview;

	public void Share()
	{
		if(shareType == ShareTypes.Invite)
		{
			// Without a link, no post is made: the share is marked as failed and the completion
			// overlay is shown directly.
			if(ShareOverlay.InviteLink == null) 
			{
				shareSuccess = false;
				Accessor.OverlayViewManager.Show<ShareCompleteOverlay>();
				return;
			}

			// The link key is overwritten on every invite share, so the cached dictionary always
			// carries the latest link.
			InviteStrings["link"] = ShareOverlay.InviteLink;
			SocialWrapper.ShareFacebook(InviteStrings);
		}
		else
		{
			SocialWrapper.ShareFacebook(this, shareText, "/SharingVictory.png", sharePreview);
		}
		
		// SendMessage reaches every component on this GameObject that has a ShowConnectingOverlay
		// method.
		gameObject.SendMessage("ShowConnectingOverlay");
	}

	public void PrepareShare()
	{
		screenshotFlash.Flash();
	}

	public void GetSharePreview()
	{
		// A short URL is requested only when no link exists, and the coroutine started next polls
		// until the link arrives.
		if(ShareOverlay.InviteLink == null) branch.CreateShortUrl();

		StartCoroutine("TakeScreenshotAndOpenShareScreen");
	}
	
	/// <summary>
	/// InviteAccepted has no case here, so it leaves actionToReport at its previous value.
	/// </summary>
	public static void UpdateActionToReport()
	{
		if(shareType == ShareTypes.Invite)
		{
			actionToReport = "INVITATION_SHARED";
		}
		else if(shareType == ShareTypes.Win)
		{
			actionToReport = "WIN_SHARED";
		}
		else if(shareType == ShareTypes.Pack)
		{
			actionToReport = "PACK_SHARED";
		} 
		else if (shareType == ShareTypes.Leaderboard)
		{
			actionToReport = "LEADERBOARD_SHARED";
		}
	}
	
	public void ShowNextRewardOverlayOrClose()
	{
		string rewardItemName = string.Empty;
		string packId = string.Empty;
		int reward = 0;

		// Each matched entry is removed even when it is empty, and the search goes on; for
		// example, SOFT_CURRENCY with 0 and PACK with "p1" removes both, stops at PACK, and shows
		// the pack overlay.
		foreach(var rewardItem in Accessor.Data.rewardItems)
		{
			Reward thisReward;
			if(Accessor.Data.currentRewards.TryGetValue(rewardItem, out thisReward))
			{
				rewardItemName = rewardItem;
				Accessor.Data.currentRewards.Remove(rewardItemName);
				
				reward = thisReward.IntValue;

				if(reward > 0) break;
				
				packId = thisReward.StringValue;

				if(packId != string.Empty) break;
			}
		}

		// When no pending reward has a coin amount or a pack id, the current overlay is simply
		// closed.
		if(reward == 0 && packId == string.Empty)
		{
			Accessor.OverlayViewManager.HideCurrent();
			return;
		}

		// Any reward name without a case here closes the overlay instead of showing one.
		switch(rewardItemName)
		{
		case "SOFT_CURRENCY":
			Accessor.OverlayViewManager.GetController<CoinsUnlockedOverlay>().Coins = reward;
			Accessor.OverlayViewManager.Show<CoinsUnlockedOverlay>();
			break;
		case "HARD_CURRENCY":
			Accessor.OverlayViewManager.GetController<GemsUnlockedOverlay>().NumGems = reward;
			Accessor.OverlayViewManager.Show<GemsUnlockedOverlay>();
			break;
		case "PACK":

			var pack = Accessor.Data.packs.List.GetByID(packId);
			if(pack != null)
			{
				// For a gift that came from a link, the pack also becomes the custom tutorial
				// pack.
				if(Accessor.Data.playerRewardWithGiftFromLink) Accessor.Data.customTutorialPack = Accessor.Data.packs.List.GetByID(packId);
				Accessor.Data.selectedPack = pack;
				Accessor.Data.packs.UnlockPack(packId);
				Accessor.OverlayViewManager.Show<PackUnlockedOverlay>();
				Accessor.OverlayViewManager.GetController <PackUnlockedOverlay>().Show();
			}
			else
			{
				Accessor.OverlayViewManager.HideCurrent();
			}

			break;
		default:
			Accessor.OverlayViewManager.HideCurrent();
			break;
		}
	}

	private IEnumerator TakeScreenshotAndOpenShareScreen() 
	{
		// The loop polls every half second until both conditions are met.
		while(ShareOverlay.InviteLink == null || (shareType == ShareTypes.Win && ShareImageBuilderOverlay.callbacksLeft > 0))
		{
			yield return new WaitForSeconds(0.5f);
		}

		// ReadPixels must run after rendering finishes, otherwise it reads an incomplete frame.
		yield return new WaitForEndOfFrame();
		
		var width = Screen.width;
		var height = Screen.height;

		// The previous share's preview is released before the new capture.
		if (sharePreview != null) Destroy(sharePreview);
		// A full-screen RGB24 texture is created without mipmaps, matching the area that
		// ReadPixels copies.
		sharePreview = new Texture2D(width, height, TextureFormat.RGB24, false);

		// Read screen contents into the texture
		sharePreview.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		sharePreview.Apply();

		// Crops the full-screen capture to a centred square and releases the capture.
		Texture2D capture = sharePreview;
		sharePreview = ImageSpells.SquareCut(sharePreview, ImageSpells.Position.Center);
		Destroy(capture);

		//opening share screen here
		Accessor.OverlayViewManager.Show<ShareOverlay>();
	}
}
