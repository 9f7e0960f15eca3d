/*
 * Binds a string field, or one element of a string array or list, on a BaseC or BaseSO object to a
 * UI input field via reflection. An Init or InitWithArray overload fills the input after base
 * setup, and ValidValue writes the edited text back, to _itemSO when it is set and otherwise to
 * _item.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using UnityEngine.UI;

public class DesignerString : DesignerItem {

  public InputField stringInput;

  // Use this for initialization
  void Start() {

  }

  // Update is called once per frame
  void Update() {

  }

  public override void Init(BaseC _Item, FieldInfo _Field) {
    base.Init(_Item, _Field);
    stringInput.text = (string)_Field.GetValue(_Item);
  }

  public override void Init(BaseSO _ItemSO, FieldInfo _Field) {
    base.Init(_ItemSO, _Field);
    stringInput.text = (string)_Field.GetValue(_ItemSO);
  }

    public override void InitWithArray(BaseC _Item, FieldInfo _Field, int _Index, bool isList = false) {
    base.InitWithArray(_Item, _Field, _Index, isList);
    string[] values = null;
    // Branches on the inherited _isList rather than the isList parameter; the list is copied to an
    // array only to read the one element.
    if (_isList) {
      values = ((List<string>)_Field.GetValue(_Item)).ToArray();
    } else {
      values = (string[])_Field.GetValue(_Item);
    }
    // Throws when the field is null or _Index lies outside the array or list.
    stringInput.text = values[_Index];
        _index = _Index;
  }

  public override void InitWithArray(BaseSO _ItemSO, FieldInfo _Field, int _Index, bool isList = false) {
    base.InitWithArray(_ItemSO, _Field, _Index, isList);
    string[] values = null;
    if (_isList) {
      values = ((List<string>)_Field.GetValue(_ItemSO)).ToArray();
    } else {
      values = (string[])_Field.GetValue(_ItemSO);
    }
    stringInput.text = values[_Index];
    _index = _Index;
  }

  public string GetValue() {
    if (stringInput != null) {
      return stringInput.text;
    } else {
      return string.Empty;
    }
  }

    public override void ValidValue() {
    base.ValidValue();
        // A non-negative _index, stored by InitWithArray, means one element is edited; otherwise
        // the text replaces the whole field.
        if (_index >= 0) {
            if (_isList) {
                List<string> values = null;
                if (_itemSO != null) {
                    values = (List<string>)_fieldLinked.GetValue(_itemSO);
                } else {
                    values = (List<string>)_fieldLinked.GetValue(_item);
                }
                // The fetched list or array is the field's own instance, so this assignment
                // already changes it; SetValue stores that same reference back.
                values[_index] = stringInput.text;
                _fieldLinked.SetValue(_itemSO != null ? _itemSO : _item, values);
            } else {
                string[] values = null;
                if (_itemSO != null) {
                    values = (string[])_fieldLinked.GetValue(_itemSO);
                } else {
                    values = (string[])_fieldLinked.GetValue(_item);
                }
                values[_index] = stringInput.text;
                _fieldLinked.SetValue(_itemSO != null ? _itemSO : _item, values);
            }
        } else {
            if(stringInput != null) {
                if (_itemSO != null) {
                    _fieldLinked.SetValue(_itemSO, stringInput.text);
                } else {
                    _fieldLinked.SetValue(_item, stringInput.text);
                }
            }		    
		}
	}
}
