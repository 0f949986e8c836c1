/*
 * Fills one leaderboard row with its rank, name and score, lights a highlight effect for ranks 1
 * to 3, opens the row player's profile and draws a win/draw/loss pie chart. UpdateProfileButton
 * supplies the player id and Accessor that OpenOtherPlayerProfile needs later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LeaderboardsPosition : MonoBehaviour {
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

    public void UpdateDisplay (int position, string username, string score, Image profilePic, bool isPlayer)
	{
        positionText.text = position.ToString();
        // A null picture keeps the existing Image reference; otherwise the field now points at the
        // passed Image.
        if (profilePic != null) {
            pictureImage = profilePic;
        }
        nameText.text = username;
		scoreText.text = score;
        // Highlights apply only to rows that are not the current player, and only positions 1, 2
        // and 3 activate anything; position 4 or higher changes no effect.
        if (isPlayer == false) {
            switch (position) {
                case 1:
                    VFX1.SetActive(true);
                    break;
                case 2:
                    VFX2.SetActive(true);
                    break;
                case 3:
                    VFX3.SetActive(true);
                    break;
            }
        }
	}

    public void OpenOtherPlayerProfile()
    {
        // Your own row opens your own profile rather than fetching it as another player's.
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
    /// Must run before OpenOtherPlayerProfile, which reads both playerId and accessor.
    /// </summary>
    public void UpdateProfileButton(string Id, Accessor _accessor)
    {
        playerId = Id;
        accessor = _accessor;
    }

    public void UpdatePieChart(int wins, int losses, int draws) {
        // Slices go in as draws, losses, wins, so 3 wins, 4 losses and 0 draws give entries 0, 4,
        // 3.
        List<UIPieChartEntry> entries = new List<UIPieChartEntry>();
        entries.Add(new UIPieChartEntry(draws, drawColor, chartView));
        entries.Add(new UIPieChartEntry(losses, loseColor, chartView));
        entries.Add(new UIPieChartEntry(wins, winColor, chartView));
        winRateChart.Run(entries, false);
    }
}
