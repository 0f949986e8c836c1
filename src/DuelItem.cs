/*
 * One Init overload fills a row from a DirectMatch, taking the opponent, pack and stage from it.
 * The other fills a row for a followed player. Both show buttons and set texts. The click handlers
 * store the chosen duel and opponent in the shared data, then report to parent objects through
 * SendMessageUpwards, where screen code handles them by method name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the duels list: a duel (its buttons follow its DuelStage) or a followed player to
/// challenge. Every button first makes this row's duel and opponent the chosen ones.
/// </summary>
public class DuelItem : MonoBehaviour
{
	[Localized("Duels/InviteSent")]
	public const string STR_INVITE_SENT = "WAITING FOR AN ANSWER";
	[Localized("Duels/InviteReceived")]
	public const string STR_INVITE_RECEIVED = "CHALLENGES YOU!";
	[Localized("Duels/ReadyToPlay")]
	public const string STR_READY = "YOUR TURN";
	[Localized("Duels/Paused")]
	public const string STR_PAUSED = "THEIR TURN";
	[Localized("Duels/Skippable")]
	public const string STR_SKIPPABLE = "OUT OF TIME";
	[Localized("Duels/History")]
	public const string STR_HISTORY = "FINISHED";
	[Localized("Duels/Friend")]
	public const string STR_FRIEND = "CHALLENGE TO A DUEL";

	public Text nameText;
	public Text statusText;
	public Text packText;
	public Image avatar;
	public GameObject playButton, acceptButton, declineButton, cancelButton, skipButton, resultButton, challengeButton;

	private Accessor accessor;
	private DirectMatch duel;
	private string playerId, playerName, avatarUrl;

	public void Init(Accessor accessor, DirectMatch match)
	{
		this.accessor = accessor;
		duel = match;
		// The duel keeps a reference back to this row's object.
		match.duelItemGameObject = gameObject;
		playerId = match.Opponent.id;
		playerName = match.Opponent.name;
		avatarUrl = match.Opponent.avatarURL;
		// The pack name stays empty when the id is not found among the loaded packs.
		Pack pack = accessor.Data.packs.List.GetByID(match.packId);
		packText.text = pack != null ? pack.Name : string.Empty;
		// Each of ReadyToPlay, InviteReceived, InviteSent, Skippable and History shows its own
		// buttons. Any other stage shows none.
		ShowButtons(match.duelStage);
		switch (match.duelStage)
		{
			case DuelStage.InviteSent: SetTexts("Duels/InviteSent", STR_INVITE_SENT); break;
			case DuelStage.InviteReceived: SetTexts("Duels/InviteReceived", STR_INVITE_RECEIVED); break;
			case DuelStage.ReadyToPlay: SetTexts("Duels/ReadyToPlay", STR_READY); break;
			case DuelStage.Skippable: SetTexts("Duels/Skippable", STR_SKIPPABLE); break;
			case DuelStage.History: SetTexts("Duels/History", STR_HISTORY); break;
			// Every stage not listed above, not only Paused, shows the "their turn" text.
			default: SetTexts("Duels/Paused", STR_PAUSED); break;
		}
	}

	public void Init(Accessor accessor, string playerId, string avatarUrl, string playerName)
	{
		this.accessor = accessor;
		duel = null;
		this.playerId = playerId;
		this.playerName = playerName;
		this.avatarUrl = avatarUrl;
		packText.text = string.Empty;
		// Prototype matches none of ShowButtons' stages, so every button is hidden before the
		// challenge button is shown.
		ShowButtons(DuelStage.Prototype);
		challengeButton.SetActive(true);
		SetTexts("Duels/Friend", STR_FRIEND);
	}

	public void OnClickPlay()
	{
		Choose();
		SendMessageUpwards("StartDuel");
	}

	public void OnClickAccept()
	{
		Choose();
		SendMessageUpwards("ShowConnectingOverlay");
		// The overlay request goes out first, then the accept call, which carries the player id,
		// the duel id and the duel's timestamp.
		accessor.GameService.AcceptDirectMatch(accessor.Data.player.Id, duel.Id, duel.timestamp);
	}

	public void OnClickDecline() { Confirm(ConfirmType.Decline); }
	public void OnClickCancel() { Confirm(ConfirmType.Cancel); }
	public void OnClickSkip() { Confirm(ConfirmType.Skip); }

	public void OnClickResult()
	{
		Choose();
		// The duel id goes up with the message, so the receiver can fetch that match's result.
		SendMessageUpwards("InitFetchMatchResult", duel.Id);
	}

	public void OnClickChallenge()
	{
		var opponent = new Dictionary<string, string> { { "id", playerId }, { "name", playerName }, { "avatarURL", avatarUrl } };
		// This handler does not call Choose. The opponent travels in the message, with keys named
		// like DirectMatchOpponent's properties.
		SendMessageUpwards("SendDuel", opponent);
	}

	private void Choose()
	{
		// The shared data is set before the "Buttons" trigger is sent, so receivers see this row's
		// choice. A friend row sets chosenDuel to null.
		accessor.Data.directMatchLogic = true;
		accessor.Data.chosenDuel = duel;
		accessor.Data.opponentId = playerId;
		accessor.Data.opponentName = playerName;
		SendMessageUpwards("FireTrigger", "Buttons");
	}

	private void Confirm(ConfirmType type)
	{
		Choose();
		// The static confirm type is set before the overlay is shown, so the overlay can read
		// which action is pending.
		ConfirmOverlay.currentConfirmType = type;
		accessor.OverlayViewManager.Show<ConfirmOverlay>();
	}

	private void SetTexts(string statusKey, string statusFallback)
	{
		nameText.text = playerName;
		statusText.text = Localizer.Instance.Get(statusKey, statusFallback);
		// The avatar is set by the callback passed to the player's profile-picture fetch.
		accessor.Data.player.GetOtherPlayerProfilePicture(avatarUrl, s => AvatarSetter.Set(avatar, s));
	}

	private void ShowButtons(DuelStage stage)
	{
		playButton.SetActive(stage == DuelStage.ReadyToPlay);
		acceptButton.SetActive(stage == DuelStage.InviteReceived);
		declineButton.SetActive(stage == DuelStage.InviteReceived);
		cancelButton.SetActive(stage == DuelStage.InviteSent);
		skipButton.SetActive(stage == DuelStage.Skippable);
		resultButton.SetActive(stage == DuelStage.History);
		challengeButton.SetActive(false);
	}
}
