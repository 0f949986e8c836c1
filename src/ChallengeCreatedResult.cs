using System;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeCreatedResult { public string packId { get; set; } }
