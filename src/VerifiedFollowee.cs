using System;
using System.Collections.Generic;
using UnityEngine;

public class VerifiedFollowee { public Dictionary<string, bool> verifiedDict; }
