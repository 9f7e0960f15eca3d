/*
 * Integer counterpart of the float editor: an input field bound by reflection to a single int
 * field, one element of an int array or List<int>, or an int game setting. Init overloads fill the
 * text from the current value; ValidValue parses it and writes it back by the matching route,
 * skipping empty input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Reflection;

public class DesignerInt : DesignerItem
{
    public InputField intInput;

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

        // Shows the field's current value as text; ValidValue later parses this same input.
        intInput.text = _Field.GetValue(_Item).ToString();
    }

    public override void Init(BaseSO _ItemSO, FieldInfo _Field)
    {
        base.Init(_ItemSO, _Field);
        intInput.text = _Field.GetValue(_ItemSO).ToString();
    }

    public override void Init(StatModifier _StatItem, FieldInfo _Field)
    {
        base.Init(_StatItem, _Field);
        // Bound to a StatModifier; only the plain-field branch of ValidValue writes to _statItem.
        intInput.text = "" + _Field.GetValue(_StatItem);
    }
    public override void InitGameSetting(BaseC _Item, FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index)
    {
        base.InitGameSetting(_Item, _Field, _GameSetting, _Setting, _Index);
        // Game-setting rows show the Setting's value; ValidValue stores into its intValue.
        intInput.text = "" + _Setting.GetValue();
    }

    public override void InitGameSetting(BaseSO _ItemSO, FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index)
    {
        base.InitGameSetting(_ItemSO, _Field, _GameSetting, _Setting, _Index);
        intInput.text = "" + _Setting.GetValue();
    }

    public override void InitWithArray(BaseC _Item, FieldInfo _Field, int _Index, bool isList = false)
    {
        base.InitWithArray(_Item, _Field, _Index, isList);
        int[] value = null;
        // The list copy serves only to read the element at _Index; an index past the end throws
        // IndexOutOfRangeException.
        if (_isList) value = ((List<int>)_Field.GetValue(_Item)).ToArray();
        else value = (int[])_Field.GetValue(_Item);
        intInput.text = value[_Index].ToString();
        // Setting _index marks this widget as an element editor for ValidValue.
        _index = _Index;
    }

    public override void InitWithArray(BaseSO _ItemSO, FieldInfo _Field, int _Index, bool isList = false)
    {
        base.InitWithArray(_ItemSO, _Field, _Index, isList);
        int[] value = null;
        if (_isList) value = ((List<int>)_Field.GetValue(_ItemSO)).ToArray();
        else value = (int[])_Field.GetValue(_ItemSO);
        intInput.text = value[_Index].ToString();
        _index = _Index;
    }

    /// <summary>
    /// Empty or missing input gives 0; text outside the int range makes int.Parse throw
    /// OverflowException, and text that is not a number throws FormatException.
    /// </summary>
    public int GetValue()
    {
        if (this.intInput != null && this.intInput.text != string.Empty)
        {
            return int.Parse(intInput.text);
        }
        return 0;
    }

    /// <summary>
    /// Same routing as the float version: element at _index, then game setting, then plain field on
    /// _itemSO, _statItem or _item, in that order of preference.
    /// </summary>
    public override void ValidValue()
    {
        base.ValidValue();
        if (_index >= 0 && intInput.text != string.Empty)
        {
            if (_isList)
            {
                List<int> value = null;
                if (_itemSO != null) value = (List<int>)_fieldLinked.GetValue(_itemSO);
                else value = (List<int>)_fieldLinked.GetValue(_item);
                // Replaces the element in place before reassigning the list to the field.
                value[_index] = int.Parse(intInput.text);
                if (_itemSO != null) _fieldLinked.SetValue(_itemSO, value);
                else _fieldLinked.SetValue(_item, value);
            }
            else
            {
                int[] value = null;
                if (_itemSO != null)
                    value = (int[])_fieldLinked.GetValue(_itemSO);
                else value = (int[])_fieldLinked.GetValue(_item);
                value[_index] = int.Parse(intInput.text);
                if (_itemSO != null) _fieldLinked.SetValue(_itemSO, value);
                else _fieldLinked.SetValue(_item, value);
            }
        }
        else if (intInput != null && intInput.text != string.Empty)
        {
            if (gameSettingData.index >= 0 && gameSettingData.setting != null && gameSettingData.gameSetting != null)
            {
                // The setting's intValue is updated, the setting is stored at its index, and the
                // whole settings collection is written back into the linked field.
                gameSettingData.setting.intValue = int.Parse(intInput.text);
                gameSettingData.gameSetting.settings[gameSettingData.index] = gameSettingData.setting; //important
                if (
                    _itemSO != null) _fieldLinked.SetValue(_itemSO, gameSettingData.gameSetting.settings);
                else _fieldLinked.SetValue(_item, gameSettingData.gameSetting.settings);
            }
            else
            {
                if (_itemSO != null) _fieldLinked.SetValue(_itemSO, int.Parse(intInput.text));
                else if (_statItem != null) _fieldLinked.SetValue(_statItem, int.Parse(intInput.text));
                else _fieldLinked.SetValue(_item, int.Parse(intInput.text));
            }
        }

    }
}
