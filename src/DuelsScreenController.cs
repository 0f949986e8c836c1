/*
 * Builds the duels list from one of three lists in Accessor.Data (open matches, closed matches or
 * followees), chosen by a filter tab. Choosing a filter moves the underline and fades the
 * container out. Unless data is preloaded, it also shows the connecting overlay, sets
 * callbacksLeft to 1 and requests the matching list from the game service. WaitForFilter then
 * polls until the fade has ended and callbacksLeft has dropped to zero, rebuilds the items, hides
 * the overlay and fades back in. The static preloaded and lastFilter fields outlive each enable,
 * so a return to the screen can reuse the data already fetched.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DuelsScreenController : ScreenBaseController {

	public GameObject duelItemTemplate;
	public GameObject noActiveGamesButton;
	public GameObject noFinishedGamesButton;
	public GameObject noFriendsButton;
	public GameObject newDuelButton;
	public GameObject inviteFriendsButton;
	public GameObject findPlayerButton;
	public RectTransform filterMarker;
	public RectTransform container;
	public Transform bottomButtons;

	public float fadeLength = 0.25f;
	public float initialRefreshDelay = 0.25f;
	/// <summary>
	/// Set true on disable; the next Filter call then skips the request and clears the flag, so
	/// cached data is reused for one filter change only.
	/// </summary>
	public static bool preloaded = false;

	private DuelItem currentDuelItem;
	private GameObject currentDuelItemGO;
	private Transform containerTransform;
	/// <summary>
	/// Static, so the chosen tab survives the screen being disabled; its integer value also gives
	/// the underline position in MoveUnderline.
	/// </summary>
	public static DuelFilter lastFilter;

	// Unity Methods

	public void OnEnable() {
		// EndMatchScreenController reads this flag to restore the opponent and pack from the match
		// result.
		Accessor.Data.directMatchLogic = true;

		// The Active list is refetched on every enable, even when data was preloaded.
		if(lastFilter == DuelFilter.Active) {
			preloaded = false;
		}

		containerTransform = container.gameObject.transform;
		// Hidden instantly so stale items are not seen before the first filter finishes.
		FadeOut(true);

		// With preloaded data the filter runs at once; otherwise it is delayed by
		// initialRefreshDelay.
		if(preloaded) {
			Filter(lastFilter);
		} else Wait.Run(initialRefreshDelay, delegate {
			Filter(lastFilter);
		});
	}

	private void OnDisable() {
		preloaded = true;
	}

	// UI Triggers

	public void ClickFilterActive() {
		Filter(DuelFilter.Active);
	}

	public void ClickFilterHistory() {
		Filter(DuelFilter.History);
	}

	public void ClickFilterFriends() {
		Filter(DuelFilter.Friends);
	}

	// Methods

	private void FadeIn() {
		LeanTween.alphaCanvas(container.GetComponent<CanvasGroup>(), 1f, fadeLength);
	}
	
	private void FadeOut(bool instant = false) {
		if(instant) {
			container.GetComponent<CanvasGroup>().alpha = 0f;
		} else LeanTween.alphaCanvas(container.GetComponent<CanvasGroup>(), 0f, fadeLength);
	}

	private void Filter(DuelFilter filter) {
		lastFilter = filter;
		MoveUnderline();
		FadeOut();

		// Consumes preloaded: only the first Filter after a disable skips the request.
		if(!preloaded) {
			SendMessageUpwards("ShowConnectingOverlay");
			// Each filter sends exactly one request, so one pending callback is expected;
			// WaitForFilter blocks while it is above zero.
			Accessor.Data.callbacksLeft = 1;
			GetObjectList();
		} else preloaded = false;
			
		// Runs in both branches, so a preloaded filter still rebuilds the items from the cached
		// lists once the fade ends.
		StartCoroutine("WaitForFilter");
	}

	private void GenerateDuelItems() {
		// ClearItemList hides every empty-list and bottom button first, so each case below turns
		// on only the ones it needs.
		ClearItemList();

		switch(lastFilter) {
			case DuelFilter.Friends:
			{
				inviteFriendsButton.SetActive(true);
				findPlayerButton.SetActive(true);

				if(Accessor.Data.followeeList.List.Count == 0) {
					noFriendsButton.SetActive(true);
				} else {
					foreach(var item in Accessor.Data.followeeList.List) {
						PrepareDuelItem(item);
					}
				}
			} break;
			case DuelFilter.History:
			{
				newDuelButton.SetActive(true);

				if(Accessor.Data.directMatchListHistory.List.Count == 0) {
					noFinishedGamesButton.SetActive(true);
				} else {

					foreach(var item in Accessor.Data.directMatchListHistory.List) {
						PrepareDuelItem(item);
					}
				}
			} break;
			case DuelFilter.Active:
			{
				newDuelButton.SetActive(true);

				if(Accessor.Data.directMatchList.List.Count == 0) {
					noActiveGamesButton.SetActive(true);
				} else {
					foreach(var item in Accessor.Data.directMatchList.List) {
						PrepareDuelItem(item);
					}
				}
			} break;
		}
	}
	
	/// <summary>
	/// Sets match.duelStage before Init so the item can read it. For OPENED, Invited means the
	/// player received the invite, otherwise they sent it. FINISHED maps to History. DECLINED
	/// leaves the stage unchanged. Any other state is ReadyToPlay if the match is ready for the
	/// player, else Skippable on round timeout, else Paused.
	/// </summary>
	private void PrepareDuelItem(DirectMatch match) {
			currentDuelItemGO = (GameObject)Instantiate(duelItemTemplate);
			currentDuelItemGO.transform.SetParent(containerTransform, false);
			currentDuelItem = currentDuelItemGO.GetComponent<DuelItem>();

			switch(match.matchState) {
				case MatchState.OPENED:
			{
				if(match.state == DirectMatchState.Invited) {
					match.duelStage = DuelStage.InviteReceived;
				} else {
					match.duelStage = DuelStage.InviteSent;
				}
			} break;
				case MatchState.FINISHED:
			{
				match.duelStage = DuelStage.History;
			} break;
				// rare case, but still
				case MatchState.DECLINED: break;
				default:
			{
				if(match.IsDirectMatchReady(Accessor.Data.player.Id)) {
					match.duelStage = DuelStage.ReadyToPlay;
				} else if(match.isRoundTimeout) {
					match.duelStage = DuelStage.Skippable;
				} else {
					match.duelStage = DuelStage.Paused;
				}
			} break;
		}

		// currentDuelItem is a shared field that is overwritten for every item, so it only holds
		// the most recently created one.
		currentDuelItem.Init(Accessor, match);
	}

	private void PrepareDuelItem(FolloweeListItem friend) {
		currentDuelItemGO = (GameObject)Instantiate(duelItemTemplate);
		currentDuelItemGO.transform.SetParent(containerTransform, false);
		currentDuelItem = currentDuelItemGO.GetComponent<DuelItem>();
		
		currentDuelItem.Init(Accessor, friend.followeeId, friend.avatarURL, friend.name);
	}

	private void ClearItemList() {
		// Children tagged EmptyListButton are kept and hidden; every other child is destroyed.
		foreach(Transform child in containerTransform) {
			if(child.gameObject.tag != "EmptyListButton")
				Destroy(child.gameObject);
			else child.gameObject.SetActive(false);
		}

		foreach(Transform child in bottomButtons) {
			child.gameObject.SetActive(false);
		}
	}

	private void GetObjectList() {
		switch(lastFilter) {
			case DuelFilter.Active:
		{
			// Requests the player's OPENED matches; the History case below asks for CLOSED ones
			// instead.
			Accessor.GameService.GetDirectMatchList(Accessor.Data.player.Id, DirectMatchStatus.OPENED, 0, 0, 0, string.Empty);
		} break;
			case DuelFilter.History: 	// request close
		{
			Accessor.GameService.GetDirectMatchList(Accessor.Data.player.Id, DirectMatchStatus.CLOSED, 0, 0, 0, string.Empty);
		} break;
			case DuelFilter.Friends:
		{
			Accessor.GameService.GetFolloweesList(Accessor.Data.player.Id, Accessor.Settings.friendListLength, Accessor.Settings.friendListSortOrder.ToString(), string.Empty, false);
		} break;
		}
	}

	private void MoveUnderline() {
		// Target x is the filter index times the marker width, e.g. index 2 with a 120-wide marker
		// gives 240; y is kept and the move takes 0.15 s.
		LeanTween.move(filterMarker, new Vector3((int)lastFilter * filterMarker.rect.width, filterMarker.anchoredPosition.y, 0f), 0.15f);
	}

	// Coroutines

	private IEnumerator WaitForFilter() {
		// Checking the container tween waits for the FadeOut started in Filter, so items are not
		// swapped while still visible.
		while(LeanTween.isTweening(container.gameObject) ||
		      Accessor.Data.callbacksLeft > 0
		) {
			yield return new WaitForSeconds(0.25f);
		}

		// After all callbacks received
		GenerateDuelItems();
		SendMessageUpwards("HideConnectingOverlay");
		FadeIn();
	}
}
