/*
 * Builds an editing panel for one object when clicked. It reflects over the public fields of
 * either a BaseSO (when itemSO is set) or a BaseC, and creates the designer prefab that matches
 * each supported field type under designer.holderDesigner. Scalars get one DesignerItem
 * initialised with the owner and FieldInfo, and arrays and lists get one item per element through
 * CreateArrayC or CreateArraySO. A StatModifier expands into one item per int, float or bool
 * member, and a GameSetting into one item per Setting. The panel is cleared and the button
 * registered with the designer before fields are walked, and afterwards callbackGetBackName
 * receives the button label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Reflection;
using System.Collections.Generic;

public class DesignerButton : MonoBehaviour {
	/// <summary>
	/// Prefabs chosen by field type; each needs a DesignerItem and a RectTransform, since every
	/// creation path fetches both.
	/// </summary>
	public GameObject								designerBoolPrefab;
	public GameObject								designerFloatPrefab;
	public GameObject								designerIntPrefab;
	public GameObject								designerStringPrefab;
	public GameObject								designerRangePrefab;
	public GameObject								designerEnumPrefab;
	public GameObject								designerDummyPrefab;

	/// <summary>
	/// The object whose fields are edited; OnClick prefers itemSO over item when both are set.
	/// </summary>
	public BaseC 									item = null;
	public BaseSO 									itemSO = null;
	public Text 									text = null;
	public DesignerTool								designer = null;
	/// <summary>
	/// Called after the panel is built with the label text; its int result is not used.
	/// </summary>
	public Func<string, int> 						callbackGetBackName = null;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetTextContent(string _Content) {
		if (text != null) {
			text.text = _Content;
		}
	}

	/// <summary>
	/// The callback receives text.text, so a callback set here needs the text field assigned.
	/// </summary>
	public void OnClick() {
		if (itemSO != null) {
			// handle for SO
			GenerateDesignSO ();
		} else {
			GenerateDesignC ();
		}

		if (callbackGetBackName != null) {
			callbackGetBackName (text.text);
		}
	}

	/// <summary>
	/// Public so that GenerateDesignC can find it through GetMethod's default public lookup when
	/// closing it over an enum type. A list is copied to an array only to count its elements, and
	/// each element item is given index i and reads its own value. Example: a List&lt;int&gt; of
	/// three values yields items labelled "Name Element 0" to "Name Element 2". These items are
	/// appended, not moved to the front.
	/// </summary>
	public void CreateArrayC <T>(FieldInfo _InfoItem, GameObject _Prefab, bool isList = false) {
		T[] array = null;
		if (isList) {
			object val = _InfoItem.GetValue (item);
			List <T> listObj = (List <T>) val;
			array = listObj.ToArray ();
		} else {
			array = (T[]) _InfoItem.GetValue (item);
		}

		for (int i = 0 ; i < array.Length ; i++) {
			GameObject itemObj = GameObject.Instantiate (_Prefab);
			DesignerItem designerItem = itemObj.GetComponent <DesignerItem> ();
			designerItem.designer = designer;
			designerItem.InitWithArray (item, _InfoItem, i, isList);
			designerItem.SetTextContent (_InfoItem.Name + " Element " + i);

			RectTransform tranItem = itemObj.GetComponent <RectTransform> ();
			tranItem.SetParent(designer.holderDesigner.GetComponent <RectTransform> ());
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
		}
	}
		
	// Handle Array Only
	void CreateArraySO <T>(FieldInfo _InfoItem, GameObject _Prefab, bool isList = false) {
		// Mirrors CreateArrayC for itemSO. Because it is private, GenerateDesignSO looks it up
		// with NonPublic instance binding flags.
		T[] array = null;
		if (isList) {
			List <T> listObj = (List <T>) _InfoItem.GetValue (itemSO);
			array = listObj.ToArray ();
		} else {
			array = (T[]) _InfoItem.GetValue (itemSO);
		}

		for (int i = 0 ; i < array.Length ; i++) {
			GameObject itemObj = GameObject.Instantiate (_Prefab);
			DesignerItem designerItem = itemObj.GetComponent <DesignerItem> ();
			designerItem.designer = designer;
			designerItem.InitWithArray (itemSO, _InfoItem, i, isList);
			designerItem.SetTextContent (_InfoItem.Name + " Element " + i);

			RectTransform tranItem = itemObj.GetComponent <RectTransform> ();
			tranItem.SetParent(designer.holderDesigner.GetComponent <RectTransform> ());
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
		}
	}

	// gameSetting can't be null
	void CreateGameSetting(GameSetting gameSetting, FieldInfo _InfoItem) {
		// Only FightSystemGameSetting is handled: its nested SettingsRef enum supplies the setting
		// names in declaration order, and any other gameSettingType returns with nothing built.
		Type typeEnumSettingsRef = null;
		switch (gameSetting.gameSettingType) {
			case "FightSystemGameSetting":
				typeEnumSettingsRef = typeof(FightSystemGameSetting).GetNestedType ("SettingsRef");
				break;
			default: 
				// not support gameSetting else
				return;
		}

		string[] arrEnumName	= Enum.GetNames (typeEnumSettingsRef);
		for (int i = 0 ; i < arrEnumName.Length ; i++) {
			// Each name is looked up as a Setting, and the runtime type of its value picks the
			// prefab; settings that are not int, bool or float are skipped. The loop index i is
			// passed as the setting index, which DesignerBool uses to put the edited Setting back
			// into the settings list.
			Setting setting = gameSetting.GetSetting (arrEnumName[i]);
			object obj = setting.GetValue ();

			GameObject gameObj = null;
			if (obj.GetType () == typeof(int)) {
				gameObj = GameObject.Instantiate (designerIntPrefab);
			} else if (obj.GetType () == typeof(bool)) {
				gameObj = GameObject.Instantiate (designerBoolPrefab);
			} else if (obj.GetType () == typeof(float)) {
				gameObj = GameObject.Instantiate (designerFloatPrefab);
			}

			if (gameObj == null) {
				continue;
			}

			DesignerItem designerItem = gameObj.GetComponent <DesignerItem> ();
			designerItem.designer	= designer;
			designerItem.InitGameSetting (item, _InfoItem, gameSetting, setting, i);
			designerItem.SetTextContent (setting.name);

			RectTransform tranItem = gameObj.GetComponent <RectTransform> ();
			tranItem.SetParent (designer.holderDesigner.GetComponent <RectTransform> ());
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Same as CreateGameSetting, but items are initialised with itemSO as their owner.
	/// </summary>
	void CreateGameSettingSO(GameSetting gameSetting, FieldInfo _InfoItem) {
		Type typeEnumSettingsRef = null;
		switch (gameSetting.gameSettingType) {
		case "FightSystemGameSetting":
			typeEnumSettingsRef = typeof (FightSystemGameSetting).GetNestedType ("SettingsRef");
			break;
		default:
			// not support gameSetting else
			return;
		}

		string[] arrEnumName	= Enum.GetNames (typeEnumSettingsRef);
		for (int i = 0 ; i < arrEnumName.Length ; i++) {
			Setting setting = gameSetting.GetSetting (arrEnumName[i]);
			object obj = setting.GetValue ();

			GameObject gameObj = null;
			if (obj.GetType () == typeof(int)) {
				gameObj = GameObject.Instantiate (designerIntPrefab);
			} else if (obj.GetType () == typeof(bool)) {
				gameObj = GameObject.Instantiate (designerBoolPrefab);
			} else if (obj.GetType () == typeof(float)) {
				gameObj = GameObject.Instantiate (designerFloatPrefab);
			}

			if (gameObj == null) {
				continue;
			}

			DesignerItem designerItem = gameObj.GetComponent <DesignerItem> ();
			designerItem.designer	= designer;
			designerItem.InitGameSetting (itemSO, _InfoItem, gameSetting, setting, i);
			designerItem.SetTextContent (setting.name);

			RectTransform tranItem = gameObj.GetComponent <RectTransform> ();
			tranItem.SetParent (designer.holderDesigner.GetComponent <RectTransform> ());
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Reads the StatModifier from item once and gives each int, float or bool field of its type an
	/// item bound to that instance; fields of other types are skipped.
	/// </summary>
	void CreateStatModifier (FieldInfo _InfoItem) {
		FieldInfo[] fieldModify = _InfoItem.FieldType.GetFields ();
		StatModifier statModify = (StatModifier) _InfoItem.GetValue (item);

		for (int i = 0; i < fieldModify.Length; i++) {
			FieldInfo field = fieldModify[i];
			GameObject itemObj = null;
			if (field.FieldType == typeof (int)) {
				itemObj = GameObject.Instantiate (designerIntPrefab);
			} else if (field.FieldType == typeof (float)) {
				itemObj = GameObject.Instantiate (designerFloatPrefab);
			} else if (field.FieldType == typeof (bool)) {
				itemObj = GameObject.Instantiate (designerBoolPrefab);
			}

			if (itemObj == null) {
				continue;
			}

			itemObj.name	= field.Name;
			DesignerItem designerItem = itemObj.GetComponent <DesignerItem> ();
			designerItem.designer	= designer;
			designerItem.Init (statModify, field);
			designerItem.SetTextContent (field.Name);

			RectTransform tranItem = itemObj.GetComponent <RectTransform> ();
			tranItem.SetParent(designer.holderDesigner);
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Same as CreateStatModifier, with the StatModifier read from itemSO.
	/// </summary>
	void CreateStatModifierSO (FieldInfo _InfoItem) {
		FieldInfo[] fieldModify = _InfoItem.FieldType.GetFields ();
		StatModifier statModify = (StatModifier) _InfoItem.GetValue (itemSO);

		for (int i = 0; i < fieldModify.Length; i++) {
			FieldInfo field = fieldModify[i];
			GameObject itemObj = null;
			if (field.FieldType == typeof (int)) {
				itemObj = GameObject.Instantiate (designerIntPrefab);
			} else if (field.FieldType == typeof (float)) {
				itemObj = GameObject.Instantiate (designerFloatPrefab);
			} else if (field.FieldType == typeof (bool)) {
				itemObj = GameObject.Instantiate (designerBoolPrefab);
			}

			if (itemObj == null) {
				continue;
			}

			itemObj.name	= field.Name;
			DesignerItem designerItem = itemObj.GetComponent <DesignerItem> ();
			designerItem.designer	= designer;
			designerItem.Init (statModify, field);
			designerItem.SetTextContent (field.Name);

			RectTransform tranItem = itemObj.GetComponent <RectTransform> ();
			tranItem.SetParent(designer.holderDesigner);
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
		}
	}


	/// <summary>
	/// Does nothing without a designer to hold the items.
	/// </summary>
	void GenerateDesignC () {
		if (designer == null) {
			return;
		}

		// remove old item tool and refresh with item
		for (int i = 0; i < designer.holderDesigner.childCount; i++) {
			// Unity's Destroy takes effect only at the end of the frame, so childCount stays fixed
			// while this loop removes every old item.
			GameObject.Destroy (designer.holderDesigner.GetChild (i).gameObject);
		}
		// assign to designer for remember button last click
		designer.ChangeDesignButton(this);
		// get all {FieldInfo} for this BaseItem class
		// assign {FieldInfo} for SettingField prefab
		FieldInfo[] fields = item.GetType().GetFields();

		// Each branch either instantiates one prefab into itemObj for the shared setup below, or
		// builds its own items through a helper and leaves itemObj null. The null check below
		// therefore skips both helper-handled and unsupported types.
		foreach (FieldInfo field in fields) {
			GameObject itemObj = null;

			if (field.FieldType == typeof(string)) {
				itemObj = GameObject.Instantiate (designerStringPrefab);
			} else if (field.FieldType == typeof(string[])) {
				CreateArrayC <string> (field, designerStringPrefab, false);
			} else if (field.FieldType == typeof(List<string>)) {
				CreateArrayC <string> (field, designerStringPrefab, true);
			} else if (field.FieldType == typeof(int)) {
				itemObj = GameObject.Instantiate (designerIntPrefab);
			} else if (field.FieldType == typeof(int[])) {
				CreateArrayC <int> (field, designerIntPrefab);
			} else if (field.FieldType == typeof(List<int>)) {
				CreateArrayC <int> (field, designerIntPrefab, true);
			} else if (field.FieldType == typeof(float)) {
				itemObj = GameObject.Instantiate (designerFloatPrefab);
			} else if (field.FieldType == typeof(float[])) {
				CreateArrayC <float> (field, designerFloatPrefab, false);
			} else if (field.FieldType == typeof(List<float>)) {
				CreateArrayC <float> (field, designerFloatPrefab, true);
			} else if (field.FieldType == typeof(bool)) {
				itemObj = GameObject.Instantiate (designerBoolPrefab);
			} else if (field.FieldType == typeof(bool[])) {
				CreateArrayC <bool> (field, designerBoolPrefab);
			} else if (field.FieldType == typeof(List<bool>)) {
				CreateArrayC <bool> (field, designerBoolPrefab, true);
			} else if (field.FieldType == typeof(StatModifierRange)) {
				itemObj = GameObject.Instantiate (designerRangePrefab);
			} else if (field.FieldType == typeof(StatModifierRange[])) {
				CreateArrayC <StatModifierRange> (field, designerRangePrefab);
			} else if (field.FieldType == typeof(List<Setting>)) {
				// A List<Setting> field is treated as the settings of item itself, so item must be
				// a GameSetting here.
				GameSetting gameSetting = (GameSetting) (object) item;

				CreateGameSetting (gameSetting, field);
			} else if (field.FieldType == typeof(StatModifier)) {
				CreateStatModifier (field);
			} else if (field.FieldType.IsEnum) {
				itemObj = GameObject.Instantiate (designerEnumPrefab);
			} else if (field.FieldType.IsEnum && field.FieldType.IsArray) {
				CreateArrayC <Enum> (field, designerEnumPrefab, false);
			} else if (field.FieldType.IsGenericType) {
				Type[] generic = field.FieldType.GetGenericArguments ();

				if (generic.Length > 0 && generic[0].IsEnum) {
					Type enumType = generic [0];

					MethodInfo method = GetType().GetMethod("CreateArrayC");
					MethodInfo generateMethod = method.MakeGenericMethod (enumType);
					generateMethod.Invoke (this, new object[] {field, designerEnumPrefab, true});
				}
			}

			// skip unknown type
			if (itemObj == null)
				continue;
			
			itemObj.name	= field.Name;
			DesignerItem designerItem = itemObj.GetComponent <DesignerItem> ();
			designerItem.designer	= designer;
			designerItem.Init (item, field);
			designerItem.SetTextContent (field.Name);

			RectTransform tranItem = itemObj.GetComponent <RectTransform> ();
			tranItem.SetParent(designer.holderDesigner.GetComponent <RectTransform> ());
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
			// Moving each scalar to the front puts later fields above earlier ones and above all
			// array items. Example: fields a (int), b (int[] of two) and c (string) end up as c,
			// a, b Element 0, b Element 1.
			tranItem.SetAsFirstSibling ();
		}
	}

	/// <summary>
	/// Runs the same walk as GenerateDesignC over the fields of itemSO.
	/// </summary>
	void GenerateDesignSO () {
		if (designer == null) {
			return;
		}

		// remove old item tool and refresh with item
		for (int i = 0; i < designer.holderDesigner.childCount; i++) {
			GameObject.Destroy (designer.holderDesigner.GetChild (i).gameObject);
		}
		// assign to designer for remember button last click
		designer.ChangeDesignButton(this);
		// get all {FieldInfo} for this BaseItem class
		// assign {FieldInfo} for SettingField prefab
		FieldInfo[] fields = itemSO.GetType().GetFields();

		foreach (FieldInfo field in fields) {
			GameObject itemObj = null;

			if (field.FieldType == typeof(string)) {
				itemObj = GameObject.Instantiate (designerStringPrefab);
			} else if (field.FieldType == typeof(string[])) {
				CreateArraySO <string> (field, designerStringPrefab);
			} else if (field.FieldType == typeof(List<string>)) {
				CreateArraySO <string> (field, designerStringPrefab, true);
			} else if (field.FieldType == typeof(int)) {
				itemObj = GameObject.Instantiate (designerIntPrefab);
			} else if (field.FieldType == typeof(int[])) {
				CreateArraySO <int> (field, designerIntPrefab);
			} else if (field.FieldType == typeof(List<int>)) {
				CreateArraySO <int> (field, designerIntPrefab, true);
			} else if (field.FieldType == typeof(float)) {
				itemObj = GameObject.Instantiate (designerFloatPrefab);
			} else if (field.FieldType == typeof(float[])) {
				CreateArraySO <float> (field, designerFloatPrefab);
			} else if (field.FieldType == typeof(List<float>)) {
				CreateArraySO <float> (field, designerFloatPrefab, true);
			} else if (field.FieldType == typeof(bool)) {
				itemObj = GameObject.Instantiate (designerBoolPrefab);
			} else if (field.FieldType == typeof(bool[])) {
				CreateArraySO <bool> (field, designerBoolPrefab);
			} else if (field.FieldType == typeof(List<bool>)) {
				CreateArraySO <bool> (field, designerBoolPrefab, true);
			} else if (field.FieldType == typeof(StatModifierRange)) {
				itemObj = GameObject.Instantiate (designerRangePrefab);
			} else if (field.FieldType == typeof(StatModifierRange[])) {
				CreateArraySO <StatModifierRange> (field, designerRangePrefab);
			} else if (field.FieldType == typeof(GameSetting)) {
				// Here the GameSetting is the value of the field rather than the owner itself.
				GameSetting gameSetting = (GameSetting) field.GetValue (itemSO);

				CreateGameSettingSO (gameSetting, field);
			} else if (field.FieldType == typeof(StatModifier)) {
				CreateStatModifierSO (field);
			} else if (field.FieldType.BaseType == typeof (Enum)) {
				itemObj = GameObject.Instantiate (designerEnumPrefab);
			} else if (field.FieldType.BaseType == typeof (Enum[])) {
				CreateArrayC <Enum> (field, designerEnumPrefab, false);
			} else if (field.FieldType.IsGenericType) {
				Type[] generic = field.FieldType.GetGenericArguments ();

				if (generic.Length > 0 && generic[0].IsEnum) {
					Type enumType = generic [0];

					// NonPublic instance lookup is required because CreateArraySO is private.
					MethodInfo method = GetType().GetMethod("CreateArraySO", BindingFlags.Instance | BindingFlags.NonPublic);
					MethodInfo generateMethod = method.MakeGenericMethod (enumType);
					generateMethod.Invoke (this, new object[] {field, designerEnumPrefab, true});
				}
			}

			// skip unknown type
			if (itemObj == null)
				continue;

			itemObj.name	= field.Name;
			DesignerItem designerItem = itemObj.GetComponent <DesignerItem> ();
			designerItem.designer	= designer;
			designerItem.Init (itemSO, field);
			designerItem.SetTextContent (field.Name);

			RectTransform tranItem = itemObj.GetComponent <RectTransform> ();
			tranItem.SetParent(designer.holderDesigner.GetComponent <RectTransform> ());
			tranItem.localScale = new Vector3 (1f, 1f, 1f);
			// Scalars are brought to the front in the same order as in GenerateDesignC, above the
			// appended array items.
			tranItem.SetAsFirstSibling ();
		}
	}
}
