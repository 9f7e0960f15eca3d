// Missing game type, written from its callers: item of LanguagesSet, a language the game may be shown in.
using System;
using UnityEngine;

[Serializable]
public class BaseLanguages : BaseC
{
    public SystemLanguage language;
    public bool isAvailable;
    // The language's name in itself ("Français").
    public string localLanguage;
}
