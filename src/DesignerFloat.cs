/*
 * Edits a float, either a single field, one element of a float array or List<float>, or a float
 * game setting, through a text input bound by reflection. Each Init overload fills the input from
 * the current value, and ValidValue parses the text and writes it back along the route the Init
 * chose. Empty input writes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Reflection;

public class DesignerFloat : DesignerItem
{
    public InputField floatInput;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void Init(BaseC _Item, FieldInfo _Field)
    {
        base.Init(_Item, _Field);

        // ToString uses the current culture, and float.Parse in ValidValue reads with the same
        // culture, so the round trip agrees.
        floatInput.text = _Field.GetValue(_Item).ToString();
    }

    public override void Init(BaseSO _ItemSO, FieldInfo _Field)
    {
        base.Init(_ItemSO, _Field);
        floatInput.text = _Field.GetValue(_ItemSO).ToString();
    }

    public override void Init(StatModifier _StatItem, FieldInfo _Field)
    {
        base.Init(_StatItem, _Field);
        // Same as the other Init overloads but bound to a StatModifier; ValidValue writes back to
        // _statItem only when there is no _itemSO and the value is not an array element or game
        // setting.
        floatInput.text = "" + _Field.GetValue(_StatItem);
    }
    public override void InitGameSetting(BaseC _Item, FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index)
    {
        base.InitGameSetting(_Item, _Field, _GameSetting, _Setting, _Index);
        // Game-setting rows show the Setting's own value rather than reading the field.
        floatInput.text = "" + _Setting.GetValue();
    }

    public override void InitGameSetting(BaseSO _ItemSO, FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index)
    {
        base.InitGameSetting(_ItemSO, _Field, _GameSetting, _Setting, _Index);
        floatInput.text = "" + _Setting.GetValue();
    }

    public override void InitWithArray(BaseC _Item, FieldInfo _Field, int _Index, bool isList = false)
    {
        base.InitWithArray(_Item, _Field, _Index, isList);
        float[] value = null;
        // A list is copied to an array only for reading; edits go through the live list in
        // ValidValue.
        if (_isList) value = ((List<float>)_Field.GetValue(_Item)).ToArray();
        else value = (float[])_Field.GetValue(_Item);
        floatInput.text = value[_Index].ToString();
        // _index is set after the base call; ValidValue treats _index >= 0 as the array or list
        // route.
        _index = _Index;
    }

    public override void InitWithArray(BaseSO _ItemSO, FieldInfo _Field, int _Index, bool isList = false)
    {
        base.InitWithArray(_ItemSO, _Field, _Index, isList);
        float[] value = null;
        if (_isList) value = ((List<float>)_Field.GetValue(_ItemSO)).ToArray();
        else value = (float[])_Field.GetValue(_ItemSO);
        floatInput.text = value[_Index].ToString();
        _index = _Index;
    }

    /// <summary>
    /// Returns 0 for a missing input or empty text; non-numeric text makes float.Parse throw
    /// FormatException.
    /// </summary>
    public float GetValue()
    {
        if (this.floatInput != null && this.floatInput.text != string.Empty)
        {
            return float.Parse(floatInput.text);
        }
        return 0;
    }

    /// <summary>
    /// Chooses one of three write paths: an array or list element when _index &gt;= 0; the game
    /// setting when gameSettingData has a valid index and both references; otherwise the plain
    /// field on _itemSO, then _statItem, then _item.
    /// </summary>
    public override void ValidValue()
    {
        base.ValidValue();
        if (_index >= 0 && floatInput.text != string.Empty)
        {
            if (_isList)
            {
                List<float> value = null;
                if (_itemSO != null) value = (List<float>)_fieldLinked.GetValue(_itemSO);
                else value = (List<float>)_fieldLinked.GetValue(_item);
                // The list is changed in place and then assigned back to the field.
                value[_index] = float.Parse(floatInput.text);
                if (_itemSO != null) _fieldLinked.SetValue(_itemSO, value);
                else _fieldLinked.SetValue(_item, value);
            }
            else
            {
                float[] value = null;
                if (_itemSO != null)
                    value = (float[])_fieldLinked.GetValue(_itemSO);
                else value = (float[])_fieldLinked.GetValue(_item);
                value[_index] = float.Parse(floatInput.text);
                if (_itemSO != null) _fieldLinked.SetValue(_itemSO, value);
                else _fieldLinked.SetValue(_item, value);
            }
        }
        else if (floatInput != null && floatInput.text != string.Empty)
        {
            if (gameSettingData.index >= 0 && gameSettingData.setting != null && gameSettingData.gameSetting != null)
            {
                // The parsed float goes into the setting's floatValue, and the whole settings
                // collection is then written into the linked field.
                gameSettingData.setting.floatValue = float.Parse(floatInput.text);
                gameSettingData.gameSetting.settings[gameSettingData.index] = gameSettingData.setting; //important
                if (
                    _itemSO != null) _fieldLinked.SetValue(_itemSO, gameSettingData.gameSetting.settings);
                else _fieldLinked.SetValue(_item, gameSettingData.gameSetting.settings);
            }
            else
            {
                if (_itemSO != null) _fieldLinked.SetValue(_itemSO, float.Parse(floatInput.text));
                else if (_statItem != null) _fieldLinked.SetValue(_statItem, float.Parse(floatInput.text));
                else _fieldLinked.SetValue(_item, float.Parse(floatInput.text));
            }
        }
    }
}
