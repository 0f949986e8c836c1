using System;
using System.Collections.Generic;
using UnityEngine;

public class Answer { }   // (name unconstrained) only null-compared and string-concatenated
