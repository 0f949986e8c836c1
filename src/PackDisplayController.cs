/*
 * Shows one pack tile: the Pack setter writes the name, level, XP progress bar, lock or tick icon,
 * image and localized stripe, and Click either starts a direct match with that pack or opens its
 * info screen. It can be reused from an object pool, where the pool messages restore the default
 * image captured in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PackDisplayController : MonoBehaviour
{
	public Text textName;
	public Text textLevel;
	public Image imagePack;
	public RectTransform rectXP;
	public Image imageLock;
	public Image imageTick;
	public GameObject localizedStripe;

	[HideInInspector]
	public bool isTutorialPack;

	private Sprite defaultImage;

	private ScreenBaseController screenBaseController;

	public Accessor Accessor;

	private Pack _pack;

	public Pack Pack
	{
		set
		{
			_pack = value;
			textName.text = _pack.Name;
			textLevel.text = _pack.Level.Number.ToString();
			// The bar scale is progress within the level, so XP 150 at a level spanning 100 to 200
			// gives 50 / 100 = 0.5.
			rectXP.localScale = new Vector3(GetLevelXP(_pack) / GetLevelDiffXP(_pack), 1, 1);
			imageLock.enabled = !_pack.IsOwned;
			imageTick.enabled = _pack.IsOwned;
			TextureCache.GetAndApplyPackSpriteToImage(_pack.Image, imagePack);
			DisplayLocalisedStrip();
		}
	}

	void Awake()
	{
		// The prefab's sprite is stored so pooled tiles can drop a previous pack's image.
		defaultImage = imagePack.sprite;
		this.Accessor = global::Accessor.instance;
		DisplayLocalisedStrip();
	}

	private void DisplayLocalisedStrip()
	{
		// Does nothing until a pack, Accessor and stripe are all present.
		if (localizedStripe == null || Accessor == null || _pack == null) {
			return;
		}

		string playerLanguage = Accessor.Data.languageISOCode.ToLower();
		// This is a prefix match on the lower-cased player code, so "pt-br" matches "pt"; codes in
		// the list must be lowercase to match.
		var playingByLanguage = Accessor.Data.onlyLocalisedPacksPlayingLanguages.Any(langCode => playerLanguage.StartsWith(langCode));

		if (playingByLanguage) {
			// When the language is not listed, the stripe keeps whatever state it already had.
			localizedStripe.SetActive(_pack.IsLocalised);
		}
	}

	public void Refresh()
	{
		// The setter has no getter, so reassigning the stored pack redraws every field.
		Pack = _pack;
	}

	public float GetLevelXP(Pack pack)
	{
		return GetRelativeXP(pack.XP, pack.Level.XP);
	}

	public float GetRelativeXP(int XP, int levelXP)
	{
		return XP - levelXP;
	}

	public float GetLevelDiffXP(Pack pack)
	{
		return GetRelativeXP(pack.Level.NextLevelXP, pack.Level.XP);
	}

	public void Click()
	{
		if (_pack == null) {
			return;
		}
		// When another player's data is shown, the pack is looked up by Id in Data.packs instead
		// of using the displayed instance.
		Pack pack = Accessor.Data.fetchOtherPlayer ? Accessor.Data.packs.List.GetByID(_pack.Id) : _pack;
		Accessor.Data.selectedPack = pack;
		if (Accessor.Data.directMatchLogic)
		{
			Accessor.GameService.CreateDirectMatch(Accessor.Data.player.Id, Accessor.Data.opponentId, pack.Id);
			SendMessageUpwards("ShowConnectingOverlay");
		}
		else
		{
			SendMessageUpwards("FireTrigger", "Buttons");
			// The screen is shown before its controller is configured with the locked or unlocked
			// detail type.
			Accessor.ScreenViewManager.Show<PackInfoScreenController>();
			var type = pack.IsOwned ? PackInfoScreenController.Type.DetailUnlocked : PackInfoScreenController.Type.DetailLocked;
			Accessor.ScreenViewManager.GetController<PackInfoScreenController>().Show(type, isTutorialPack);
		}
	}

	public void ObjectPoolMessageStart()
	{
		imagePack.sprite = defaultImage;
	}

	public void ObjectPoolMessageDestroy()
	{
		imagePack.sprite = defaultImage;
	}

	public void AnimateXPBar(float startValue, float endValue, float seconds)
	{
		// Tweens the bar's x scale from startValue to endValue over the given seconds.
		LeanTween.value(gameObject, v =>
		{
			rectXP.localScale = new Vector3(v, 1, 1);
		}, startValue, endValue, seconds);
	}
}
