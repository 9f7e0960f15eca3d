/*
 * Shows an enum-typed field, or one element of an enum array or list, as a drop-down of buttons
 * bound by reflection to an item. Init or InitWithArray reads the current value and builds one
 * DesignerButton per enum name under the drop-down's expand zone. The label shows the name that
 * matches the current value. Picking a button runs OnValidEnumChoice, which sets the label, closes
 * the menu and writes the parsed enum back through ValidValue. While open, the menu is moved under
 * the designer's transform, and Update closes it once focus leaves the drop-down and its buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Reflection;


public class DesignerEnumeration : DesignerItem
{


    public ExpandableButton DropDownMenu;
    public GameObject designButtonPrefab;
    public Text choiceText;
    public ScrollRect panel;
    public Scrollbar scrollbar;

    /// <summary>
    /// Enum type whose names fill the menu and which ValidValue parses the label into; for array
    /// and list fields it is the element type, not the field type.
    /// </summary>
    private Type _enumeratorType;
    /// <summary>
    /// Parent the drop-down is moved under while expanded (the designer's RectTransform);
    /// _parentWhenHide is this widget itself, where it returns when closed.
    /// </summary>
    private RectTransform _parentWhenShow;
    private RectTransform _parentWhenHide;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Both Init overloads call base.Init first, because InitChoices reads the current value
    /// through _fieldLinked and _item or _itemSO. The callback is wired last, once both parent
    /// transforms are set for OnClickDropDown.
    /// </summary>
    public override void Init(BaseC _Item, FieldInfo _Field)
    {
        base.Init(_Item, _Field);
        _enumeratorType = _Field.FieldType;
        // Later siblings draw over earlier ones in Unity UI, so moving this widget to the end
        // keeps its drop-down above the other rows in the same parent.
        this.GetComponent<RectTransform>().SetAsLastSibling();
        InitChoices(_enumeratorType, 0);
        _parentWhenShow = designer.transform.GetComponent<RectTransform>();
        _parentWhenHide = this.GetComponent<RectTransform>();
        // The scroll panel and scrollbar start hidden and are shown only by OnClickDropDown(true).
        panel.gameObject.SetActive(false);
        scrollbar.gameObject.SetActive(false);
        DropDownMenu.onClickCallback = OnClickDropDown;
    }

    public override void Init(BaseSO _ItemSO, FieldInfo _Field)
    {
        base.Init(_ItemSO, _Field);
        _enumeratorType = _Field.FieldType;
        this.GetComponent<RectTransform>().SetAsLastSibling();
        InitChoices(_enumeratorType, 0);
        _parentWhenShow = designer.transform.GetComponent<RectTransform>();
        _parentWhenHide = this.GetComponent<RectTransform>();
        panel.gameObject.SetActive(false);
        scrollbar.gameObject.SetActive(false);
        DropDownMenu.onClickCallback = OnClickDropDown;
    }

    /// <summary>
    /// Handles one element of an array or List&lt;E&gt; of enums, at _Index. It cannot call
    /// InitChoicesMulti directly, because the element type is only known at run time, so it builds
    /// the generic method by reflection.
    /// </summary>
    public override void InitWithArray(BaseC _Item, FieldInfo _Field, int _Index, bool isList = false)
    {
        var genericArguments = _Field.FieldType.GetGenericArguments();
        // For E[] the element type comes from GetElementType, and for List<E> it is the first
        // generic argument; both give E.
        var generictype = _Field.FieldType.IsArray ? _Field.FieldType.GetElementType() : genericArguments[0];
        base.InitWithArray(_Item, _Field, _Index, isList);
        _enumeratorType = (generictype);
        DropDownMenu.onClickCallback = OnClickDropDown;
        _index = _Index;
        this.GetComponent<RectTransform>().SetAsLastSibling();
        _parentWhenShow = designer.transform.GetComponent<RectTransform>();
        _parentWhenHide = this.GetComponent<RectTransform>();
        panel.gameObject.SetActive(false);
        scrollbar.gameObject.SetActive(false);


        // GetMethod(string) finds only public members, so InitChoicesMulti and
        // ValidEnumChoiceMulti must stay public and keep these exact names, or GetMethod returns
        // null and the next line throws.
        var _Method = this.GetType().GetMethod("InitChoicesMulti");
        MethodInfo genericMethod = _Method.MakeGenericMethod(new[] { generictype });
        genericMethod.Invoke(this, new object[] { _enumeratorType, 0, isList });
    }

    public override void InitWithArray(BaseSO _ItemSO, FieldInfo _Field, int _Index, bool isList = false)
    {
        var genericArguments = _Field.FieldType.GetGenericArguments();
        var generictype = _Field.FieldType.IsArray ? _Field.FieldType.GetElementType() : genericArguments[0];
        base.InitWithArray(_ItemSO, _Field, _Index, isList);
        _enumeratorType = (generictype);
        DropDownMenu.onClickCallback = OnClickDropDown;
        _index = _Index;
        this.GetComponent<RectTransform>().SetAsLastSibling();
        _parentWhenShow = designer.transform.GetComponent<RectTransform>();
        _parentWhenHide = this.GetComponent<RectTransform>();
        panel.gameObject.SetActive(false);
        scrollbar.gameObject.SetActive(false);


        var _Method = this.GetType().GetMethod("InitChoicesMulti");
        MethodInfo genericMethod = _Method.MakeGenericMethod(new[] { generictype });
        genericMethod.Invoke(this, new object[] { _enumeratorType, 0, isList });
    }

    /// <summary>
    /// Reads the field's current value, creates one button per name from Enum.GetNames, parents
    /// each under the expand zone, and puts the matching name into choiceText.
    /// </summary>
    private void InitChoices(Type _EnumeratorType, int _DepthExpand)
    {
        int value = 0;
        // The value is unboxed as int and turned back into a name with Enum.GetName on the loop's
        // last line.
        if (_itemSO != null) value = (int)_fieldLinked.GetValue(_itemSO);
        else value = (int)_fieldLinked.GetValue(_item);
        int DesignerEnumerationIndex = this.transform.GetSiblingIndex();
        // Shifts this widget down by _DepthExpand places; every call in this class passes 0, which
        // leaves the index unchanged.
        this.transform.SetSiblingIndex(DesignerEnumerationIndex + _DepthExpand);
        var StateNames = Enum.GetNames(_EnumeratorType);
        for (int i = 0; i < StateNames.Length; i++)
        {
            GameObject copyDesignButton = Instantiate(designButtonPrefab) as GameObject;
            copyDesignButton.name = StateNames[i];
            DesignerButton butt = copyDesignButton.GetComponent<DesignerButton>();
            butt.SetTextContent(StateNames[i]);
            butt.callbackGetBackName = OnValidEnumChoice;
            RectTransform CopyTransform = copyDesignButton.GetComponent<RectTransform>();
            CopyTransform.SetParent(DropDownMenu.expandZone.GetComponent<RectTransform>());
            // Reparenting can carry over a scale from the canvas hierarchy, so it is reset to 1
            // for the button to keep its prefab size.
            CopyTransform.localScale = new Vector3(1, 1, 1);
            // If no name matches, choiceText keeps whatever text it already had.
            if (StateNames[i] == Enum.GetName(_EnumeratorType, value)) choiceText.text = StateNames[i];
        }


    }

    /// <summary>
    /// Generic version of InitChoices for one element: it branches on the _isList field, not on the
    /// isList parameter, copying a list to an array only to read _value2 = value[_index].
    /// </summary>
    public void InitChoicesMulti<T>(Type _EnumeratorType, int _DepthExpand, bool isList)
    {
        T[] value = null;
        T _value2;
        if (_isList)
        {
            if (_itemSO != null) value = ((List<T>)_fieldLinked.GetValue(_itemSO)).ToArray();
            else value = ((List<T>)_fieldLinked.GetValue(_item)).ToArray();
        }
        else
        {
            if (_itemSO != null) value = (T[])_fieldLinked.GetValue(_itemSO);
            else value = (T[])_fieldLinked.GetValue(_item);
        }
        _value2 = value[_index];
        int DesignerEnumerationIndex = this.transform.GetSiblingIndex();
        this.transform.SetSiblingIndex(DesignerEnumerationIndex + _DepthExpand);
        var StateNames = Enum.GetNames(_EnumeratorType);
        for (int i = 0; i < StateNames.Length; i++)
        {
            GameObject copyDesignButton = Instantiate(designButtonPrefab) as GameObject;
            copyDesignButton.name = StateNames[i];
            DesignerButton butt = copyDesignButton.GetComponent<DesignerButton>();
            butt.SetTextContent(StateNames[i]);
            butt.callbackGetBackName = OnValidEnumChoice;
            RectTransform CopyTransform = copyDesignButton.GetComponent<RectTransform>();
            CopyTransform.SetParent(DropDownMenu.expandZone.GetComponent<RectTransform>());
            CopyTransform.localScale = new Vector3(1, 1, 1);
            // Matching compares the element's ToString against each name, so a value with no
            // defined name never matches and the label is left unchanged.
            if (StateNames[i] == _value2.ToString()) choiceText.text = StateNames[i];
        }


    }

    /// <summary>
    /// Runs every frame; any frame where the selected object is not part of the drop-down collapses
    /// it and moves it back under this widget.
    /// </summary>
    void Update()
    {
        if (!IsFocus())
        {
            DropDownMenu.HideExpand();
            OnClickDropDown(false);
        }
    }

    /// <summary>
    /// True when the EventSystem's selected object is the expand zone, the drop-down itself, or a
    /// direct child of either; deeper descendants do not count.
    /// </summary>
    private bool IsFocus()
    {
        var selected = EventSystem.current.currentSelectedGameObject;
        bool isFocus = selected == DropDownMenu.expandZone;
        isFocus |= selected == this.DropDownMenu.gameObject;
        RectTransform a = DropDownMenu.expandZone.GetComponent<RectTransform>();
        for (int i = 0; i < a.childCount; i++)
        {
            isFocus |= selected == a.GetChild(i).gameObject;
        }
        RectTransform b = this.DropDownMenu.GetComponent<RectTransform>();
        for (int i = 0; i < b.childCount; i++)
        {
            isFocus |= selected == b.GetChild(i).gameObject;
        }
        return isFocus;
    }

    /// <summary>
    /// Parses ignoring case, unlike ValidValue, which uses the case-sensitive Enum.Parse.
    /// </summary>
    public object GetChoiceAsObject(Type _EnumeratorType)
    {
        return Enum.Parse(_EnumeratorType, choiceText.text, true);
    }

    /// <summary>
    /// Array and list elements (_index &gt;= 0) go through ValidEnumChoiceMulti&lt;E&gt;, built by
    /// reflection as in InitWithArray. Otherwise the parsed label is written straight into the
    /// field on _itemSO if present, or else on _item.
    /// </summary>
    public override void ValidValue()
    {
        base.ValidValue();
        if (_index >= 0)
        {
            var genericArguments = _fieldLinked.FieldType.GetGenericArguments();
            var generictype = _fieldLinked.FieldType.IsArray ? _fieldLinked.FieldType.GetElementType() : genericArguments[0];
            var _Method = this.GetType().GetMethod("ValidEnumChoiceMulti");
            MethodInfo genericMethod = _Method.MakeGenericMethod(new[] { generictype });
            genericMethod.Invoke(this, new object[] { });
        }
        else if (_itemSO) _fieldLinked.SetValue(_itemSO, Enum.Parse(_enumeratorType, choiceText.text));
        else _fieldLinked.SetValue(_item, Enum.Parse(_enumeratorType, choiceText.text));
    }

    /// <summary>
    /// Reads the collection, replaces the element at _index with the parsed label, then assigns the
    /// same collection back to the field.
    /// </summary>
    public void ValidEnumChoiceMulti<T>()
    {
        if (_isList)
        {
            List<T> value = null;
            if (this._itemSO != null)
            {
                value = (List<T>)_fieldLinked.GetValue(_itemSO);
                value[_index] = (T)Enum.Parse(_enumeratorType, choiceText.text);
                _fieldLinked.SetValue(_itemSO, value);
            }
            else
            {
                value = (List<T>)_fieldLinked.GetValue(_item);
                value[_index] = (T)Enum.Parse(_enumeratorType, choiceText.text);
                _fieldLinked.SetValue(_item, value);
            }
        }
        else
        {
            T[] value = null;
            if (this._itemSO != null)
            {
                value = (T[])_fieldLinked.GetValue(_itemSO);
                value[_index] = (T)Enum.Parse(_enumeratorType, choiceText.text);
                _fieldLinked.SetValue(_itemSO, value);
            }
            else
            {
                value = (T[])_fieldLinked.GetValue(_item);
                value[_index] = (T)Enum.Parse(_enumeratorType, choiceText.text);
                _fieldLinked.SetValue(_item, value);
            }
        }
    }

    /// <summary>
    /// Button callback: order matters, because ValidValue parses choiceText, so the label must be
    /// set first; the menu is then reparented back under this widget. Returns 0 as its callback
    /// result.
    /// </summary>
    public int OnValidEnumChoice(string _Text)
    {
        this.choiceText.text = _Text;
        DropDownMenu.HideExpand();
        ValidValue();
        OnClickDropDown(false);
        return 0;
    }

    /// <summary>
    /// Expanding reparents the drop-down under the designer's transform, last among its siblings,
    /// so it can draw outside this widget's bounds; collapsing puts it back under this widget.
    /// </summary>
    private int OnClickDropDown(bool _IsExpand)
    {
        if (_IsExpand)
        {
            RectTransform menu = this.DropDownMenu.GetComponent<RectTransform>();
            menu.SetParent(_parentWhenShow);
            menu.SetAsLastSibling();
            menu.localScale = new Vector3(1, 1, 1);

            RectTransform expandZone = DropDownMenu.expandZone.GetComponent<RectTransform>();
            // The expand zone gets the drop-down's total size minus the header row; for example, a
            // total of (200, 300) with a 30-high menu gives a zone of (200, 270).
            expandZone.sizeDelta = (Vector2)DropDownMenu.GetTotalSize() - new Vector2(0, menu.rect.height);

            panel.gameObject.SetActive(true);
            scrollbar.gameObject.SetActive(true);
        }
        else
        {

            RectTransform menu = this.DropDownMenu.GetComponent<RectTransform>();
            menu.SetParent(_parentWhenHide);
            menu.SetAsLastSibling();
            menu.localScale = new Vector3(1, 1, 1);
            panel.gameObject.SetActive(false);
            scrollbar.gameObject.SetActive(false);

        }
        return 0;
    }



}
