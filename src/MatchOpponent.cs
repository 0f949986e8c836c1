using System;
using System.Collections.Generic;
using UnityEngine;

public class MatchOpponent { public Player Player { get; set; } }   // (name unconstrained)
