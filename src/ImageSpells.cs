using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ImageSpells
{
    public enum Position { Center }
    public static Texture2D SquareCut(Texture2D texture, Position position) { throw null; }
}
