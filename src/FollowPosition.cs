/*
 * Drives one row in a list of players: it shows the name and score, loads the row's avatar, opens
 * that player's profile, switches between follow and unfollow buttons and fills a win/draw/loss
 * pie chart. UpdateProfileButton stores playerId, and OpenOtherPlayerProfile later compares it
 * with the current player's id to pick the own profile or another player's. Follow actions use
 * followerId, a field separate from playerId, and hand this GameObject to GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FollowPosition : MonoBehaviour {
	public Text positionText;
	public Image pictureImage;
	public Text nameText;
	public Text scoreText;
    public GameObject VFX1;
    public GameObject VFX2;
    public GameObject VFX3;
    public string playerId;
    public Accessor accessor;
    public UIPieChart winRateChart;
    public Sprite chartView;

    public Color winColor;
    public Color loseColor;
    public Color drawColor;
    
    public GameObject followButton;
    public GameObject unFollowButton;
    public string followerId;

    public void UpdateDisplay (int position, string username, string score, Image profilePic, bool isPlayer)
	{
        nameText.text = username;
		scoreText.text = score;
	}

    public void OpenOtherPlayerProfile()
    {
        // Tapping your own row opens your own profile instead of fetching it as another player's.
        if (playerId == accessor.Data.player.Id)
        {
            OpenPlayerProfile();
            return;
        }
        gameObject.SendMessageUpwards("InitFetchOtherPlayerProfile", playerId);
    }
    public void OpenPlayerProfile()
    {
        gameObject.SendMessageUpwards("OpenThisPlayerProfile");
    }

    /// <summary>
    /// Uses the accessor field, which must already be assigned; Id replaces playerId before the
    /// comparison.
    /// </summary>
    public void UpdateProfileButton(string Id, string avatarUrl, Accessor _accessor)
    {
        playerId = Id;
        bool thisIsPlayer = false;
        if (playerId == accessor.Data.player.Id) {
            thisIsPlayer = true;
        }
        if (thisIsPlayer == true) {
            accessor.Data.player.GetProfilePicture(delegate(Sprite s) {
                AvatarSetter.Set(pictureImage, s);
            });
            return;
        }
        // Other players' pictures are loaded from avatarUrl, while the own picture comes from the
        // player object; both end in AvatarSetter on the same Image.
        accessor.Data.player.GetOtherPlayerProfilePicture(avatarUrl, delegate(Sprite s) {
            AvatarSetter.Set(pictureImage, s);
        });
    }

    public void ClickFollowButton() {
        GameManager.FollowPlayer(followerId, gameObject);
    }
    public void ClickUnFollowButton() {
        GameManager.UnFollowPlayer(followerId, gameObject);
    }

    /// <summary>
    /// Exactly one of the two buttons is visible: true shows Follow, false shows Unfollow.
    /// </summary>
    public void UpdateFollowButton(bool followIsActive) {
        followButton.SetActive(followIsActive);
        unFollowButton.SetActive(!followIsActive);
    }

    public void UpdatePieChart(int wins, int losses, int draws) {
        // Slices are added as draws, losses, wins; for example 5 wins, 2 losses and 1 draw give
        // entries of 1, 2 and 5 in that order.
        List<UIPieChartEntry> entries = new List<UIPieChartEntry>();
        entries.Add(new UIPieChartEntry(draws, drawColor, chartView));
        entries.Add(new UIPieChartEntry(losses, loseColor, chartView));
        entries.Add(new UIPieChartEntry(wins, winColor, chartView));
        winRateChart.Run(entries, false);
    }
}
