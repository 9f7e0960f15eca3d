/*
 * Binds a UI Toggle to one bool reached by reflection: a plain field on a BaseC, BaseSO or
 * StatModifier object, one element of a bool array or List<bool>, or one Setting inside a
 * GameSetting. Each Init variant first lets the DesignerItem base record the target and then
 * copies the current bool into the toggle. ValidValue later writes the toggle state back through
 * the same FieldInfo. It picks the target by which of the stored references and indices are set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DesignerBool : DesignerItem {
	/// <summary>
	/// Assigned on the prefab; the Init methods and ValidValue use it directly, while GetValue
	/// returns false when it is missing.
	/// </summary>
	public Toggle				toggle;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	#region Override Function
	public override void Init (BaseC _Item, System.Reflection.FieldInfo _Field) {
		base.Init (_Item, _Field);

		// The unboxing cast requires the field to hold a bool; a value of any other type throws
		// here.
		toggle.isOn = (bool)_Field.GetValue (_Item);
	}

	public override void Init (BaseSO _ItemSO, System.Reflection.FieldInfo _Field) {
		base.Init (_ItemSO, _Field);

		toggle.isOn = (bool)_Field.GetValue (_ItemSO);
	}

	public override void Init (StatModifier _StatItem, System.Reflection.FieldInfo _Field) {
		base.Init (_StatItem, _Field);

		toggle.isOn = (bool)_Field.GetValue (_StatItem);
	}

	// Gamesetting
	public override void InitGameSetting(BaseC _Item, System.Reflection.FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index) {
		base.InitGameSetting (_Item, _Field, _GameSetting, _Setting, _Index);

		toggle.isOn = (bool)_Setting.GetValue ();
	}

	public override void InitGameSetting(BaseSO _ItemSO, System.Reflection.FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index) {
		base.InitGameSetting (_ItemSO, _Field, _GameSetting, _Setting, _Index);

		toggle.isOn = (bool)_Setting.GetValue ();
	}

	public override void InitWithArray (BaseC _Item, System.Reflection.FieldInfo _Field, int _Index, bool isList = false) {
		base.InitWithArray (_Item, _Field, _Index, isList);

		// A list is copied to an array only to read one element. The index is kept in _index so
		// ValidValue can write back to the same slot. Example: bool[] {true, false} with _Index 1
		// turns the toggle off.
		bool[] array = null;
		if (_isList) {
			array = ((List<bool>)_Field.GetValue (_Item)).ToArray ();
		} else {
			array = (bool[])_Field.GetValue (_Item);
		}

		toggle.isOn = array[_Index];
		_index = _Index;
	}

	public override void InitWithArray (BaseSO _ItemSO, System.Reflection.FieldInfo _Field, int _Index, bool isList = false) {
		base.InitWithArray (_ItemSO, _Field, _Index, isList);

		bool[] array = null;
		if (_isList) {
			array = ((List<bool>)_Field.GetValue (_ItemSO)).ToArray ();
		} else {
			array = (bool[])_Field.GetValue (_ItemSO);
		}

		toggle.isOn = array[_Index];
		_index = _Index;
	}
	#endregion

	/// <summary>
	/// Reports the toggle state, or false when no toggle is assigned.
	/// </summary>
	public bool GetValue () {
		if (toggle != null) {
			return toggle.isOn ;
		}
		return false;
	}

	public override void ValidValue () {
		base.ValidValue ();

		// A non-negative _index marks an array or list element. The whole collection is fetched,
		// one slot is changed, and the collection is set back on the owner, with itemSO taking
		// precedence over item.
		if (_index >= 0) {			
			if (_isList) {
				List <bool> listBool = null;
				if (_itemSO != null) {
					listBool = (List <bool>) _fieldLinked.GetValue (_itemSO);
				} else {
					listBool = (List <bool>) _fieldLinked.GetValue (_item);
				}
				listBool [_index] = toggle.isOn;

				if (_itemSO != null) {
					_fieldLinked.SetValue (_itemSO, listBool);
				} else {
					_fieldLinked.SetValue (_item, listBool);
				}
			} else {
				bool[] arrBool = null;
				if (_itemSO != null) {
					arrBool = (bool[]) _fieldLinked.GetValue (_itemSO);
				} else {
					arrBool = (bool[]) _fieldLinked.GetValue (_item);
				}
				arrBool[_index] = toggle.isOn;

				if (_itemSO != null) {
					_fieldLinked.SetValue (_itemSO, arrBool);
				} else {
					_fieldLinked.SetValue (_item, arrBool);
				}
			}
		} else if (toggle != null) {
			// For a game setting the bool goes into the Setting, the Setting is put back at its
			// index in the settings list, and that list is assigned to the linked field.
			if (gameSettingData.index >= 0 && gameSettingData.setting != null && gameSettingData.gameSetting != null) {
				gameSettingData.setting.boolValue = toggle.isOn;

				gameSettingData.gameSetting.settings [gameSettingData.index] = gameSettingData.setting;
				if (_itemSO != null) {
					_fieldLinked.SetValue (_itemSO, gameSettingData.gameSetting.settings);
				} else {
					_fieldLinked.SetValue (_item, gameSettingData.gameSetting.settings);
				}
			} else if (_itemSO != null) {
				_fieldLinked.SetValue (_itemSO, toggle.isOn);
			} else if (_statItem != null) {
				_fieldLinked.SetValue (_statItem, toggle.isOn);
			} else {
				_fieldLinked.SetValue (_item, toggle.isOn);
			}
		}
	}
}
