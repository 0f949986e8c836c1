/*
 * Shows the invite reward text and forwards the share buttons to a BranchSession. A short URL is
 * requested each time the overlay is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteOverlay : OverlayBaseController
{
    [LocalizedAttribute("Invite/RewardText")]
    private const string COINS_AMOUNT = "Get FREE <NUM> NuCoins for every friend you invite! Invited friends also get <NUM> NuCoins!";
	public BranchSession branch;

    public GameObject shareOnFacebookButton;
    public Text coinsText;
    
    string CachedCoinsAmount
    {
        get
        {
            if (cachedCoinsAmount == null)
			{
                cachedCoinsAmount = Localizer.Instance.Get("Invite/RewardText", COINS_AMOUNT);
			}
	        return cachedCoinsAmount;
		}
    }
	private string cachedCoinsAmount = null;
	
	void OnEnable()
	{
		// The Facebook share button appears only when the player has a Facebook profile.
		shareOnFacebookButton.SetActive(Accessor.Data.player.facebookProfile != null);
		coinsText.text = CachedCoinsAmount.Replace("<NUM>", Accessor.Data.GetRewardForAction("INVITATION_ACCEPTED"));
		// Called on every enable, so each showing asks for a short URL.
		branch.CreateShortUrl();
    }
	
    // Action done from generic button implementation
    public void OnShareClick()
    {
        branch.OnShareClick();
    }
    
    public void OnFacebookShareClick()
    {
        branch.OnFacebookShareClick();
    }
}
