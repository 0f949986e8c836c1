/*
 * Lists every achievement as a pre-built item and lets the user view received, locked or all
 * achievements for the local player or for another player, as chosen by
 * Accessor.Data.fetchOtherPlayer. Items are created once per component and kept in _achievements
 * by id. Each filter change moves a marker and fades the container out, then a coroutine waits for
 * the tween to end, toggles the items and fades the container back in. The last filter is static,
 * so it is restored the next time the screen is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerAchievementsScreenController : ScreenBaseController 
{
	public GameObject achievementTemplate;
	public GameObject noReceivedAchievementsButton;
	public GameObject noLockedAchievementsButton;
	public GameObject noLockedAchievementsPlayerText;
	public GameObject noLockedAchievementsOpponentText;
	public RectTransform filterMarker;
	public ScrollRect scrollRect;
	public Transform achievementsContainer;
	public float fadeLength = 0.25f;

	/// <summary>
	/// Per instance, unlike lastFilter, so a new screen instance spawns its own items.
	/// </summary>
	bool achievementsSpawned = false;

	public static AchievementFilter lastFilter = AchievementFilter.Received;
	Dictionary<string, GameObject> _achievements = new Dictionary<string, GameObject>();
	private Player _player;

	private void OnEnable() {
		if(!achievementsSpawned)
		{
			SpawnAchievements();
		}

		_player = Accessor.Data.fetchOtherPlayer ? Accessor.Data.otherPlayer : Accessor.Data.player;

		// The lock look follows _player, as the filters do.
		UpdateLocked();
		// Opening applies the remembered filter with no fade-out: alpha drops straight to 0 and
		// the list then fades in.
		Filter(lastFilter, true);
	}

	public void ClickReceivedAchievements() {
		Filter(AchievementFilter.Received);
	}
	
	public void ClickLockedAchievements() {
		Filter(AchievementFilter.Locked);
	}
	
	public void ClickAllAchievements() {
		Filter(AchievementFilter.All);
	}

	void FadeIn() {
		LeanTween.alphaCanvas(achievementsContainer.GetComponent<CanvasGroup>(), 1, fadeLength);
	}
	
	void FadeOut(bool instant) {
		if(instant) {
			achievementsContainer.GetComponent<CanvasGroup>().alpha = 0;
		} else {
			LeanTween.alphaCanvas(achievementsContainer.GetComponent<CanvasGroup>(), 0, fadeLength);
		}
	}

	void Filter(AchievementFilter filter, bool instant = false) {
		lastFilter = filter;
		
		MoveFilterMarker();
		FadeOut(instant);
		StartCoroutine("WaitForFilter");
	}
	
	IEnumerator WaitForFilter() {
		// Polls in steps of fadeLength while any tween runs on the container; an instant fade
		// starts no tween, so the filter applies at once.
		while(LeanTween.isTweening(achievementsContainer.gameObject)) {
			yield return new WaitForSeconds(fadeLength);
		}
		
		ApplyFilter();
		FadeIn();
	}
	
	void ApplyFilter() {
		int entryCount = 0;

		noReceivedAchievementsButton.SetActive(false);
		noLockedAchievementsButton.SetActive(false);

		foreach(KeyValuePair<string, GameObject> kv in _achievements) {
			bool active = false;
			
			switch(lastFilter) {
			case AchievementFilter.Received:
				active = _player.HasAchievement(kv.Key);
				break;
			case AchievementFilter.Locked:
				active = !_player.HasAchievement(kv.Key);
				break;
			case AchievementFilter.All:
				active = true;
				break;
			}
			
			kv.Value.SetActive(active);
			entryCount += active ? 1 : 0;
		}

		// At least one visible entry scrolls the list back to the top; with none, Received and
		// Locked each show their empty-state button, and All has no empty state.
		if(entryCount != 0) {
			scrollRect.verticalNormalizedPosition = 1;
		} else {
			if(lastFilter == AchievementFilter.Received)
				noReceivedAchievementsButton.SetActive(true);

			if(lastFilter == AchievementFilter.Locked) {
				noLockedAchievementsButton.SetActive(true);
				// The empty locked list shows different text for the local player and for another
				// player, decided by comparing ids.
				noLockedAchievementsPlayerText.SetActive(_player.Id == Accessor.Data.player.Id);
				noLockedAchievementsOpponentText.SetActive(_player.Id != Accessor.Data.player.Id);
			}
		}
	}

	void MoveFilterMarker() {
		// The marker's x is the filter's integer value times its own width, e.g. value 2 with a
		// 120-wide marker moves it to 240.
		LeanTween.move(filterMarker, new Vector3((int) lastFilter * filterMarker.rect.width, filterMarker.anchoredPosition.y, 0), 0.15f);
	}

	void UpdateLocked() {
		foreach(string id in _achievements.Keys) {
			PlayerAchievementItem item = _achievements[id].GetComponent<PlayerAchievementItem>();
			item.Locked = !_player.HasAchievement(id);
		}
	}

	void SpawnAchievements() {
		foreach(Achievement achievement in Accessor.Data.allAchievements.achievementsList) {
			GameObject obj = GameObject.Instantiate(achievementTemplate) as GameObject;
			obj.SetActive(false);
			obj.transform.SetParent(achievementsContainer, false);

			PlayerAchievementItem item = obj.GetComponent<PlayerAchievementItem>();
			item.Accessor = Accessor;
			item.Apply(achievement);

			_achievements.Add(achievement.id, obj);
		}
		
		achievementsSpawned = true;		
	}
}
