using System;
using System.Collections.Generic;
using UnityEngine;

public class Stats { public StatsFields Overall { get; set; } }            // (name unconstrained)
