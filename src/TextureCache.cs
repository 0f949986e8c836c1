using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sprites by URL: bundled art (TextureStorage) first, then downloaded and cached. Callbacks run
/// on the main thread (at once when cached; with null when the download fails).
/// </summary>
public static class TextureCache
{
	public delegate void ImageCacheCallBackSprite(Sprite sprite);

	/// <summary>
	/// Number of packs whose images are being warmed (set by the game before
	/// DataAccessor.WarmPacksCache).
	/// </summary>
	public static int packsTotal;

	static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

	public static void GetAsSprite(string url, ImageCacheCallBackSprite callback) { GetAsSprite(url, false, callback); }

	/// <summary>
	/// isAchievement (achievement and title art) takes the same path as any other image.
	/// </summary>
	public static void GetAsSprite(string url, bool isAchievement, ImageCacheCallBackSprite callback)
	{
		Sprite sprite;
		if (string.IsNullOrEmpty(url)) {
			callback(null);
		} else if (TextureStorage.Textures.TryGetValue(url, out sprite) || cache.TryGetValue(url, out sprite)) {
			callback(sprite);
		} else {
			W3Wrapper.Run(url, www => {
				Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
				if (texture != null) {
					cache[url] = sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				} else {
					CustomDebug.LogWarning("Could not load image " + url + ": " + www.error);
				}
				callback(sprite);
			});
		}
	}

	public static void GetAndApplyPackSpriteToImage(string url, Image image)
	{
		GetAsSprite(url, sprite => {
			if (image != null) image.sprite = sprite;
		});
	}
}
