/*
 * Crops a texture to its centred square, copying pixels row by row into a new texture.
 */
using UnityEngine;

public static class ImageSpells
{
	public enum Position { Center }

	/// <summary>
	/// The largest square of the texture, centred (the only position used).
	/// </summary>
	public static Texture2D SquareCut(Texture2D texture, Position position)
	{
		int width = texture.width, height = texture.height, size = Mathf.Min(width, height);
		// For 300x200, size is 200, left 50 and bottom 0; an odd remainder rounds down.
		int left = (width - size) / 2, bottom = (height - size) / 2;
		Color[] source = texture.GetPixels(), square = new Color[size * size];
		for (int y = 0; y < size; y++) {
			for (int x = 0; x < size; x++) square[y * size + x] = source[(bottom + y) * width + left + x];
		}
		var result = new Texture2D(size, size);
		result.SetPixels(square);
		result.Apply();
		return result;
	}
}
