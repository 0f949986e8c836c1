using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CachedTexture
{
    public string name;
    public Sprite sprite;
}
