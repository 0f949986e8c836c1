using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeCancelledResult { public int NumCancelled { get; set; } }
