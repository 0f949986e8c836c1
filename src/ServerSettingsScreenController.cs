using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerSettingsScreenController : ScreenBaseController
{
    public static AppLanguage chosenLanguage;
    public Transform langButtonsContainer;
    public List<Button> langButtons;
    public void SetLanguageButtonsActive() { }
}
