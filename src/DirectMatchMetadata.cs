using System;
using System.Collections.Generic;
using UnityEngine;

public class DirectMatchMetadata { public string creatorId { get; set; } }            // (name unconstrained)
