using System;
using System.Collections.Generic;
using UnityEngine;

public class DirectMatchList { public List<DirectMatch> List { get; set; } }
