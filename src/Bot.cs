using System;
using System.Collections.Generic;
using UnityEngine;

public class Bot { public string Id { get; set; } }
