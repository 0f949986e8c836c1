using System;
using System.Collections.Generic;
using UnityEngine;

public class Followship { public FollowshipItem followshipItem; }
