using System;
using System.Collections.Generic;
using UnityEngine;

public class DirectMatchWrapper { public DirectMatch playerMatch { get; set; } }
