/*
 * Compose dialog for sharing. It shows the preview image from ShareMaster and fills an editable
 * text from the template for the current share type. It also shows the coin reward for the action
 * being reported. Each platform button stores its platform on ShareMaster, copies the edited text
 * there, closes the overlay and sends "Share" upward. Setting the static InviteLink re-applies the
 * template on the live instance, so a link that arrives late replaces the default one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShareOverlay : OverlayBaseController
{
    [LocalizedAttribute("Share/Coins")]
    private const string COINS_AMOUNT = "Get <NUM> FREE NuCoins for your first share of the day!";
    [LocalizedAttribute("ShareTemplate/Win")]
    private const string SHARE_TEMPLATE_WIN = "Just rocked the hell outta <OPPONENT> on #<PACKNAME>! Gg, man. <INVITELINK>";
    [LocalizedAttribute("ShareTemplate/Pack")]
    private const string SHARE_TEMPLATE_PACK = "Daaam, look at my #<PACKNAME>! Come play with me, it'll get you some. <INVITELINK>";
    [LocalizedAttribute("ShareTemplate/Leaderboard")]
    private const string SHARE_TEMPLATE_LEADERBOARD = "Hey, I'm #<NUM> on #<PACKNAME> in LanriLix! Care to beat me? Join and get rewards! <INVITELINK>";

    public Text coinsText;
    
    public Image preview;
    public InputField shareText;
    
    /// <summary>
    /// Set in Start and used by the InviteLink setter to refresh the visible text.
    /// </summary>
    static ShareOverlay instance;
    
    string CachedCoinsAmount
    {
        get
        {
            if (cachedCoinsAmount == null)
			{
                cachedCoinsAmount = Localizer.Instance.Get("Share/Coins", COINS_AMOUNT);
			}
	        return cachedCoinsAmount;
		}
    }
	string ShareTemplateWinCached
    {
        get
        {
            if (shareTemplateWinCached == null) {
                shareTemplateWinCached = Localizer.Instance.Get("ShareTemplate/Win", SHARE_TEMPLATE_WIN);
			}
	        return shareTemplateWinCached;
		}
    }
	string ShareTemplatePackCached
    {
        get
        {
            if (shareTemplatePackCached == null) {
                shareTemplatePackCached = Localizer.Instance.Get("ShareTemplate/Pack", SHARE_TEMPLATE_PACK);
			}
	        return shareTemplatePackCached;
		}
    }
	string ShareTemplateLeaderboardCached
    {
        get
        {
            if (shareTemplateLeaderboardCached == null) {
                shareTemplateLeaderboardCached = Localizer.Instance.Get("ShareTemplate/Leaderboard", SHARE_TEMPLATE_LEADERBOARD);
			}
	        return shareTemplateLeaderboardCached;
		}
    }
	/// <summary>
	/// Holds three entries indexed by (int)ShareMaster.shareType; only Win, Pack and Leaderboard
	/// are filled, so ApplyDefaultShareText requires one of these three types.
	/// </summary>
	string[] ShareTemplates
    {
        get
        {
            if (shareTemplates == null) {
                shareTemplates = new string[3];
		        shareTemplates[(int)ShareMaster.ShareTypes.Win] = ShareTemplateWinCached;
		        shareTemplates[(int)ShareMaster.ShareTypes.Pack] = ShareTemplatePackCached;
		        shareTemplates[(int)ShareMaster.ShareTypes.Leaderboard] = ShareTemplateLeaderboardCached;
			}
	        return shareTemplates;
		}
    }
	private string cachedCoinsAmount = null;
	private string shareTemplateWinCached = null;
	private string shareTemplatePackCached = null;
	private string shareTemplateLeaderboardCached = null;
	private string[] shareTemplates = null;
    private string shareTextString;
    
    public BranchSession branch;

    private static string inviteLink;
    public string defaultLink = "http://onelink.to/lanrilix";

    /// <summary>
    /// Returns null until a link has been set.
    /// </summary>
    public static string InviteLink
    {
        get
        {
            return inviteLink != null ? inviteLink : null;
        }

        // Re-applying the template overwrites anything the player has already typed into the share
        // field.
        set {
            inviteLink = value;

            if (instance != null) {
                instance.ApplyDefaultShareText();
            }
        }
    }

    private string GetInviteLink()
    {
        // Uses defaultLink until an invite link has been set.
        return InviteLink != null ? InviteLink : defaultLink;
    }

    void OnEnable()
    {
        // Crops a square from the bottom-left using the width for both sides, e.g. a 512-wide
        // texture gives a 512x512 rect, so the preview must be at least as tall as it is wide.
        int imageWidth = ShareMaster.sharePreview.width;
        
        preview.sprite = Sprite.Create(ShareMaster.sharePreview, new Rect(0,0,imageWidth,imageWidth), new Vector2(0.5f,0.5f));

        if (ShareMaster.shareType == ShareMaster.ShareTypes.Leaderboard)
        {
            // Closing after a leaderboard share re-runs the leaderboard screen's OnEnable to
            // refresh it.
            OnNextClose = () => Accessor.ScreenViewManager.GetController<LeaderboardsScreenController>().OnEnable();
        }
        
        // Runs before the reward lookup below, which reads ShareMaster.actionToReport.
        ShareMaster.UpdateActionToReport();
        
        ApplyDefaultShareText();
        
        coinsText.text = CachedCoinsAmount.Replace("<NUM>", 
            Accessor.Data.GetRewardForAction(ShareMaster.actionToReport));
    }
    
    void Start()
    {
        instance = this;
    }
    
    public void ApplyDefaultShareText()
    {
        shareTextString = ShareTemplates[(int)ShareMaster.shareType];
        // Spaces are removed from the pack name so it works as a hashtag, e.g. "Classic Rock"
        // becomes "#ClassicRock".
        shareTextString = shareTextString.Replace("<INVITELINK>", GetInviteLink()).Replace("<PACKNAME>", Accessor.Data.selectedPack.Name.Replace(" ",string.Empty));
        
        if (ShareMaster.shareType == ShareMaster.ShareTypes.Leaderboard)
        {
            // For example, leaderboard position 3 fills "#<NUM>" as "#3".
            shareTextString = shareTextString.Replace("<NUM>", Accessor.Data.leaderboardPosition.ToString());
        }
        else if (ShareMaster.shareType == ShareMaster.ShareTypes.Win)
        {
            shareTextString = shareTextString.Replace("<OPPONENT>", Accessor.Data.opponent.Name);
        }

        // The field stays editable, and RunShare sends whatever the field holds at that moment
        // rather than shareTextString.
        shareText.text = shareTextString;
    }

    public void ShareFacebook()
    {
        // Each platform button stores its choice before RunShare, so the share handler and
        // ShareCompleteOverlay can read it.
        ShareMaster.sharePlatform = ShareMaster.SharePlatforms.Facebook;
        RunShare();
    }
    
    public void ShareTwitter()
    {
        ShareMaster.sharePlatform = ShareMaster.SharePlatforms.Twitter;
        RunShare();
    }
    
    public void ShareInstagram()
    {
        ShareMaster.sharePlatform = ShareMaster.SharePlatforms.Instagram;
        RunShare();
    }
    
    public void ShareMail()
    {
        ShareMaster.sharePlatform = ShareMaster.SharePlatforms.Mail;
        RunShare();
    }
    
    private void RunShare()
    {
        // Closing first runs any OnNextClose handler, such as the leaderboard refresh; the field's
        // text is still readable afterwards.
        Accessor.OverlayViewManager.GetController<ShareOverlay>().CloseSelf();
        ShareMaster.shareText = shareText.text;
        gameObject.SendMessageUpwards("Share");
    }
}
