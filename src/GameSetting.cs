// Missing game type, written from its callers: item of GameSettings, a group of named settings (e.g. "FightSystemGameSetting").
using System;
using System.Collections.Generic;

[Serializable]
public class GameSetting : BaseC
{
    public string gameSettingType = string.Empty;
    public List<Setting> settings = new List<Setting>();

    public Setting GetSetting(string settingName)
    {
        return settings.Find(s => s.name == settingName);
    }

    /// The setting's value; an unknown setting is an error in the data.
    public object GetSettingValue(string settingName)
    {
        Setting setting = GetSetting(settingName);
        if (setting == null)
            throw new KeyNotFoundException("Game setting '" + settingName + "' missing from " + gameSettingType);
        return setting.GetValue();
    }
}
