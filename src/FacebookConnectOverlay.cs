/*
 * Shows the coin reward for connecting a Facebook account.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookConnectOverlay : OverlayBaseController
{
    public Text coinsText;
    
    /// <summary>
    /// The first access falls back to the text already in coinsText, since OnEnable reads this
    /// before overwriting it; caching keeps the &lt;NUM&gt; placeholder intact for later enables.
    /// </summary>
    public string CachedCoinsAmount
    {
        get
        {
            if (cachedCoinsAmount == null)
			{
                cachedCoinsAmount = Localizer.Instance.Get("FacebookConnect/RewardText", coinsText.text);
			}
	        return cachedCoinsAmount;
		}
    }
	private string cachedCoinsAmount = null;
 
    void OnEnable()
    {
        coinsText.text = CachedCoinsAmount.Replace("<NUM>", Accessor.Data.GetRewardForAction("FACEBOOK_CONNECTED"));
    }
}
