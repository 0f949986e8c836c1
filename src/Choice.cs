using System;
using System.Collections.Generic;
using UnityEngine;

public class Choice { public bool IsCorrect { get; set; } }   // (name unconstrained)
