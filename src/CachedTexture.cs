/*
 * A serializable pairing of a name string with a Sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class CachedTexture
{
	public string name;
	public Sprite sprite;
}
