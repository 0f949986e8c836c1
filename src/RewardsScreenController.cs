using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardsScreenController : ScreenBaseController
{
    public void ShowRewards() { }
}
