/*
 * Fills one reusable overlay with an achievement or a player title. It copies the sprite and texts
 * from that item's own UI components and fires the "CorrectCoins" sound trigger. The requirement
 * line is shown only for achievements. On disable the image falls back to stubImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementOverlay : OverlayBaseController
{
    public Sprite stubImage;

    public Image achievementImage;
    public Text achievementTitle;
    public Text achievementRequirement;
    public Text achievementDescription;

    public void Display(PlayerAchievementItem achievement)
    {
        achievementImage.sprite = achievement.unlockedImage.sprite;
        achievementTitle.text = achievement.title.text;
        // The title overload deactivates this line and the overlay is reused, so it has to be
        // switched back on here.
        achievementRequirement.gameObject.SetActive(true);
        achievementRequirement.text = achievement.requirement.text;
        achievementDescription.text = achievement.description;
        this.PlaySound("CorrectCoins");
    }

    public void Display(PlayerTitleController playerTitle)
    {
        achievementTitle.text = playerTitle.titleText.text;
        achievementImage.sprite = playerTitle.titleImage.sprite;
        achievementDescription.text = playerTitle.playerTitle.description;
        achievementRequirement.gameObject.SetActive(false);
        this.PlaySound("CorrectCoins");
    }

    void OnDisable()
    {
        // A reopened overlay shows stubImage until the next Display call assigns a real sprite.
        achievementImage.sprite = this.stubImage;
    }
}
