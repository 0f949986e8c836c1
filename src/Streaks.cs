using System;
using System.Collections.Generic;
using UnityEngine;

public class Streaks { public StreakFields Overall { get; set; } }          // (name unconstrained)
