using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class TextureCache
{
    public delegate void ImageCacheCallBackSprite(Sprite sprite);
    public static int packsTotal;
    public static void GetAsSprite(string url, ImageCacheCallBackSprite callback) { }
    public static void GetAsSprite(string url, bool flag, ImageCacheCallBackSprite callback) { }
    public static void GetAndApplyPackSpriteToImage(string url, Image image) { }
}
