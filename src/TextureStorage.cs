/*
 * Fills a static key-to-sprite map at Start with sprites assigned in the inspector, keying each
 * entry as prefix + name + postfix so that other code can look them up by that string.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureStorage : MonoBehaviour
{
	public static Dictionary<string, Sprite> Textures = new Dictionary<string, Sprite>();

	public string packUrlPrefix;
	public string packUrlPostfix;
	public string achievementUrlPrefix;
	public string achievementUrlPostfix;
	public string achievementThumbnailUrlPostfix;

	public CachedTexture[] packs;
	public CachedTexture[] achievements;

	void Start()
	{
		foreach(var thisPack in packs)
		{
			// Keys are built by concatenation, for example prefix "a/", name "x" and postfix
			// ".png" give "a/x.png", and a duplicate key is overwritten by the last entry.
			Textures[packUrlPrefix + thisPack.name + packUrlPostfix] = thisPack.sprite;
		}
		
		foreach(var thisAchievement in achievements)
		{
			Textures[achievementUrlPrefix + thisAchievement.name + achievementUrlPostfix] = thisAchievement.sprite;
		}
	}
}
