/*
 * Reports the outcome of a share. On enable it shows the error panel unless the share succeeded or
 * an invite was accepted. Otherwise it shows the success panel with a localized message chosen by
 * ShareMaster.shareType, with the platform and pack names filled in. Each message template is
 * localized on first use and cached on this instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareCompleteOverlay : OverlayBaseController
{
    [LocalizedAttribute("ShareComplete/Win")]
    private const string WIN_SHARE = "Your victory was shared on <PLATFORM>";
    [LocalizedAttribute("ShareComplete/Pack")]
    private const string PACK_SHARE = "<PACK> was shared on <PLATFORM>";
    [LocalizedAttribute("ShareComplete/Leaderboard")]
    private const string LEADERBOARD_SHARE = "<PACK> leaderboard was shared on <PLATFORM>";
    [LocalizedAttribute("ShareComplete/Invite")]
    private const string INVITE_SHARE = "Invitation to LanriLix was shared on <PLATFORM>";
    [LocalizedAttribute("Rewards/TapToGetReward")]
    private const string INVITE_REWARD_TEXT = "Thanks for accepting the invitation to play LanriLix!";
    
    /// <summary>
    /// Makes the next showing take the success path even if ShareMaster.shareSuccess is false; it
    /// is reset at the end of every OnEnable.
    /// </summary>
    [HideInInspector]
    public bool inviteAccepted = false;
	
	/// <summary>
	/// Each Cached* getter localizes its template on first use and reuses it afterwards.
	/// </summary>
	string CachedWinShare
    {
        get
        {
            if (cachedWinShare == null) {
                cachedWinShare = Localizer.Instance.Get("ShareComplete/Win", WIN_SHARE);
			}
	        return cachedWinShare;
		}
    }
	string CachedPackShare
    {
        get
        {
            if (cachedPackShare == null) {
                cachedPackShare = Localizer.Instance.Get("ShareComplete/Pack", PACK_SHARE);
			}
	        return cachedPackShare;
		}
    }
	string CachedLeaderboardShare
    {
        get
        {
            if (cachedLeaderboardShare == null) {
                cachedLeaderboardShare = Localizer.Instance.Get("ShareComplete/Leaderboard", LEADERBOARD_SHARE);
			}
	        return cachedLeaderboardShare;
		}
    }
	string CachedInviteShare
    {
        get
        {
            if (cachedInviteShare == null) {
                cachedInviteShare = Localizer.Instance.Get("ShareComplete/Invite", INVITE_SHARE);
			}
	        return cachedInviteShare;
		}
    }
	string CachedInviteRewardText
    {
        get
        {
            if (cachedInviteRewardText == null) {
                cachedInviteRewardText = Localizer.Instance.Get("Rewards/TapToGetReward", INVITE_REWARD_TEXT);
			}
	        return cachedInviteRewardText;
		}
    }
	private string cachedWinShare = null;
	private string cachedPackShare = null;
	private string cachedLeaderboardShare = null;
	private string cachedInviteShare = null;
	private string cachedInviteRewardText = null;

	public Text hintText;
    public GameObject success, error;
    
    /// <summary>
    /// Indexed by (int)ShareMaster.sharePlatform, so the order must line up with the SharePlatforms
    /// enum values.
    /// </summary>
    string[] platforms = new string[] {"Facebook", "Twitter", "Instagram", "Mail"};
    
    void OnEnable()
    {
        // The error panel shows only when the share failed and no invite was accepted.
        if (!ShareMaster.shareSuccess && !inviteAccepted)
        {
            error.SetActive(true);
            success.SetActive(false);
        }
        else
        {
            error.SetActive(false);
            success.SetActive(true);
                    
            // A share type not matched below leaves hintText as it was from the previous showing.
            if (ShareMaster.shareType == ShareMaster.ShareTypes.Win)
            {
                // For example, with the fallback template and platform index 1 this gives "Your
                // victory was shared on Twitter".
                hintText.text = CachedWinShare.Replace("<PLATFORM>", platforms[(int)ShareMaster.sharePlatform]);
            }
            else if (ShareMaster.shareType == ShareMaster.ShareTypes.Pack)
            {
                // The pack name comes from the currently selected pack.
                hintText.text = CachedPackShare.Replace("<PLATFORM>", platforms[(int)ShareMaster.sharePlatform]).Replace("<PACK>", Accessor.Data.selectedPack.Name);
            }
            else if (ShareMaster.shareType == ShareMaster.ShareTypes.Leaderboard)
            {
                hintText.text = CachedLeaderboardShare.Replace("<PLATFORM>", platforms[(int)ShareMaster.sharePlatform]).Replace("<PACK>", Accessor.Data.selectedPack.Name);
            }
            else if (ShareMaster.shareType == ShareMaster.ShareTypes.InviteAccepted)
            {
                // The invite-accepted text has no placeholders to fill.
                hintText.text = CachedInviteRewardText;
            }
            else if (ShareMaster.shareType == ShareMaster.ShareTypes.Invite)
            {
                hintText.text = CachedInviteShare.Replace("<PLATFORM>", platforms[(int)ShareMaster.sharePlatform]);
            }
        }

        // Cleared so the flag affects only this one showing.
        inviteAccepted = false;
    }
}
