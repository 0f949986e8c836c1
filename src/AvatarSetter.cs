using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class AvatarSetter
{
    public static void Set(Image image, Sprite sprite) { }
}
