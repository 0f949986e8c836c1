using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementImages { public string big; }                              // (name unconstrained)
