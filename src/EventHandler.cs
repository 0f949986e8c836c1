using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public delegate void EventHandler();   // global; shadows System.EventHandler in NetworkGameService/GameManager
