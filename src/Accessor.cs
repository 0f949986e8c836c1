using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Accessor
{
    public static Accessor instance;   // read as global::Accessor.instance; nothing in src assigns it
    public DataAccessor Data { get; set; }
    public NetworkGameService GameService { get; set; }
    public SettingsManager Settings { get; set; }
    public ViewManager<ScreenBaseController> ScreenViewManager { get; set; }
    public ViewManager<OverlayBaseController> OverlayViewManager { get; set; }
}
