/*
 * Lays out the picture to be captured for sharing, using either the pack layout or the win layout
 * depending on ShareMaster.shareType. The win layout fills the top bar with names and scores and
 * loads both avatars asynchronously. callbacksLeft counts down as each avatar arrives. The pack
 * layout loads no avatars and leaves callbacksLeft unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareImageBuilderOverlay : OverlayBaseController
{
    public GameObject packShare, winShare;
    
    public PackDisplayController packSharePackDisplay, winSharePackDisplay;
    
    public Image playerAvatar, opponentAvatar;
    public Text username;

    // TopBar stuff
    public TopBarController topBarController;

    // Hack made to fetch images async. When each call returns decrements callbacksLeft, if 0 all images are back and shot is executed
    public static int callbacksLeft = 0;
    
    void OnEnable()
    {
        if (ShareMaster.shareType == ShareMaster.ShareTypes.Pack)
        {
            packShare.SetActive(true);
            winShare.SetActive(false);
            packSharePackDisplay.Pack = Accessor.Data.selectedPack;
			username.text = Accessor.Data.player.Name;
        }
        else if (ShareMaster.shareType == ShareMaster.ShareTypes.Win)
        {
            // Set before either request starts, so a callback that returns immediately still
            // counts down from 2.
            callbacksLeft = 2;
            packShare.SetActive(false);
            winShare.SetActive(true);
            winSharePackDisplay.Pack = Accessor.Data.selectedPack;

            topBarController.SetNamesAndResetScore(Accessor.Data.player.Name, Accessor.Data.opponent.Name);
            // Scores are looked up by player id, so the result's Score map must hold both the
            // player's and the opponent's ids.
            topBarController.UpdatePointsBar(Accessor.Data.result.Score[Accessor.Data.player.Id], Accessor.Data.result.Score[Accessor.Data.opponent.Id]);

            Accessor.Data.player.GetProfilePicture((Sprite s) => {
                AvatarSetter.Set(playerAvatar, s);
                callbacksLeft--;
            });
            Accessor.Data.opponent.GetOtherPlayerProfilePicture((Sprite s) => {
                AvatarSetter.Set(opponentAvatar, s);
                callbacksLeft--;
            });
        }
    }

    void OnDisable()
    {
        // Only the opponent's avatar is cleared; the player's stays set.
        AvatarSetter.Set(opponentAvatar, null);
    }
}
