using System;
using System.Collections.Generic;
using UnityEngine;

public class AppLanguage
{
    public string isoCode;
    public string languageName;
    public bool isTest;
}
