/*
 * Wraps the Branch deep-link SDK for the game. Init starts a session, and its callback reads
 * referrer, first-session and gift values from the opening link's metadata into the shared
 * Accessor.Data, then passes control to GameManager.HandleBranchLogic. CreateShortUrl and
 * OnShareClick build the same invite object, which carries the current player's id as
 * referer_player_id; that is the key the callback reads back. OnFacebookShareClick routes sharing
 * through ShareMaster instead.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;


public class BranchSession : MonoBehaviour
{
	public GameManager gameManager;
	public ShareMaster shareMaster;

    /// <summary>
    /// Static, so all instances share it. The session callback, AddGift and both link builders read
    /// or write player state through its Data.
    /// </summary>
    public static Accessor Accessor;
	private Dictionary<string, string> inviteStrings;

	private static Branch.BranchCallbackWithUrl pn;

	public string defaultLink = "http://invite.example/quizapp";

	public static string actionToReport = "INVITATION_ACCEPTED";

	List<BranchUniversalObject> buoQueue = new List<BranchUniversalObject>();

	List<BranchLinkProperties> blpQueue = new List<BranchLinkProperties>();

	/// <summary>
	/// Lazily copies ShareMaster.InviteStrings on first read. The link builders index the keys
	/// name, description and pictureUrl, so a missing key throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, string> InviteStrings
	{
		get
		{
			if(inviteStrings == null) inviteStrings = ShareMaster.InviteStrings;
			return inviteStrings;
		}
    }

	public void Init ()
	{
		// Debug builds switch on SDK debug mode before the session starts.
		if(Debug.isDebugBuild) 
		{
			Branch.setDebug();	
		}
		
		// Branch reports the session result, including any link that opened the app, through
		// CallbackWithBranchUniversalObject.
		Branch.initSession(CallbackWithBranchUniversalObject);
	}

	public string CreateShortUrl ()
	{
		string branchUrl = string.Empty;

		var buo = new BranchUniversalObject();
		buo.canonicalIdentifier = "LanriLixQuiz";
		buo.title 				= InviteStrings["name"];
		buo.contentDescription 	= InviteStrings["description"];
		buo.imageUrl 			= InviteStrings["pictureUrl"];

		buo.metadata.Add ("referer_player_id", Accessor.Data.player.Id);

		var lp = new BranchLinkProperties();
		lp.tags.Add("tags_invitiation");
		lp.feature = "invite";
		lp.stage = "2";


		// The link reaches other code through ShareOverlay.InviteLink, which is set inside this
		// callback. On error it falls back to defaultLink.
		Branch.getShortURL(buo, lp, (url, error) => 
        {
			if(error != null) 
			{
				CustomDebug.LogError("Branch.getShortURL failed: " + error);
				ShareOverlay.InviteLink = defaultLink;
			}
			else 
			{
				CustomDebug.Log("Branch.getShortURL shared params: " + url);
				branchUrl = url;
				ShareOverlay.InviteLink = url;
			}
		});

		return branchUrl;
	}

	/// <summary>
	/// A null or empty code clears the gift flag. Otherwise the code is stored and the flag is set.
	/// </summary>
	public void AddGift(string giftCodeToAdd)
	{
		if(string.IsNullOrEmpty(giftCodeToAdd))
		{
			CustomDebug.Log("Branch functionality: Got empty gift code");
			Accessor.Data.playerRewardWithGiftFromLink = false;
		}
		else
		{
			Accessor.Data.giftRedeemCode = giftCodeToAdd;
			Accessor.Data.playerRewardWithGiftFromLink = true;

			CustomDebug.Log("addPack is not null or empty!");
		}
	}

	public void CallbackWithBranchUniversalObject (BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error)
	{
		// On error it returns before touching Accessor.Data, so flags from earlier runs stay as
		// they were.
		if(error != null) 
		{
			CustomDebug.LogError("Branch Error: " + error);
			return;
		}

		string refererId = string.Empty,
			   firstInstall = string.Empty,
			   giftCode = string.Empty;

		if(Debug.isDebugBuild) 
		{
			CustomDebug.Log("Branch initialization completed: ");
			CustomDebug.Log("Universal Object: " + universalObject.ToJsonString());
			CustomDebug.Log("Link Properties: " + linkProperties.ToJsonString());
		}

		// TryGetValue leaves a missing value null, and the IsNullOrEmpty checks below treat that
		// as absent.
		universalObject.metadata.TryGetValue("referer_player_id", out refererId);

		universalObject.metadata.TryGetValue("+is_first_session", out firstInstall);

		universalObject.metadata.TryGetValue("gift_code", out giftCode);

		if(Debug.isDebugBuild) 
		{
			CustomDebug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
			CustomDebug.Log("!firstInstall : " + firstInstall);
			CustomDebug.Log("!referer_player_id: " + refererId);
			CustomDebug.Log("!current player id: " + Accessor.Data.player.Id);
			CustomDebug.Log("!gift_code: " + giftCode);
			CustomDebug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
		}

		if(!string.IsNullOrEmpty(refererId))
		{
			Accessor.Data.refererId = refererId;
			Accessor.Data.playerShouldFollowReferer = true;
		}
		else
		{
			Accessor.Data.playerShouldFollowReferer = false;
		}

		// An invite counts only when a referrer is present and the first-session value is not
		// literally False or false. For example, refererId "42" with no +is_first_session key
		// gives null, which passes, so the flag is set and the event is sent.
		if(firstInstall != "False" && firstInstall != "false" && !string.IsNullOrEmpty(refererId))
		{
			Accessor.Data.refererId = refererId;
			Accessor.Data.playerInvitedFromLink = true;

			SegmentAnalytics.SendPlayerAcceptInvite("invite_accepted", refererId);
		}
		else
		{
			Accessor.Data.playerInvitedFromLink = false;
		}

		AddGift(giftCode);

		// Both queues are appended together, so the same index in each holds one session's
		// objects.
		buoQueue.Add(universalObject);
		blpQueue.Add(linkProperties);

		// Runs last so GameManager sees every flag set above.
		gameManager.HandleBranchLogic();
	}

	public void OnShareClick ()
	{
		var buo = new BranchUniversalObject();
		buo.canonicalIdentifier = "LanriLixQuiz";
		buo.title 				= InviteStrings["name"];
		buo.contentDescription 	= InviteStrings["description"];
		buo.imageUrl 			= InviteStrings["pictureUrl"];

		buo.metadata.Add ("referer_player_id", Accessor.Data.player.Id);

		var lp = new BranchLinkProperties();
		lp.tags.Add("tags_invitiation");
		lp.feature = "invite";
		lp.stage = "2";

		// The result is only logged.
		Branch.shareLink(buo, lp, "Play LanriLix", (url, error) => 
        {
			if(error != null) 
			{
				CustomDebug.LogError("Branch.shareLink failed: " + error);
			}
			else 
			{
				CustomDebug.Log("Branch.shareLink shared params: " + url);
			}
		});

		// Sent right after shareLink is called, before or regardless of its outcome.
		SegmentAnalytics.SendPlayerCreateInvite("invite_created", string.Empty);
    }

    public void OnFacebookShareClick()
    {
        // Type and platform are set first, and only then are UpdateActionToReport and Share
        // called.
        ShareMaster.shareType = ShareMaster.ShareTypes.Invite;
        ShareMaster.sharePlatform = ShareMaster.SharePlatforms.Facebook;

        ShareMaster.UpdateActionToReport();

        shareMaster.Share();
    }
}
