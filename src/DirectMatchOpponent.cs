using System;
using System.Collections.Generic;
using UnityEngine;

public class DirectMatchOpponent { public string id { get; set; } public string name { get; set; } }   // (name unconstrained)
