using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyPopUpController : MonoBehaviour
{
    public void SetDifficulty(int difficulty) { }
}
