/*
 * Edits a StatModifierRange, either a single field or one element of an array, with min and max
 * inputs, while itemName shows the modifier type. Init reads the current range, OnValidFieldMin
 * and OnValidFieldMax keep min no greater than max, and ValidRange writes the result back by
 * reflection. Empty text in either input stops the write.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

public class DesignerRange : DesignerItem
{
    public InputField minInput, maxInput;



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

        StatModifierRange value = (StatModifierRange)_Field.GetValue(_Item);
        minInput.text = value.minRange.ToString();
        maxInput.text = value.maxRange.ToString();
        // The modifier type is kept in itemName's text, and ValidRange parses it back from there.
        itemName.text = value.modifierType.ToString();
    }

    public override void Init(BaseSO _ItemSO, FieldInfo _Field)
    {
        base.Init(_ItemSO, _Field);

        StatModifierRange value = (StatModifierRange)_Field.GetValue(_ItemSO);
        minInput.text = value.minRange.ToString();
        maxInput.text = value.maxRange.ToString();
        itemName.text = value.modifierType.ToString();
    }

    public override void InitWithArray(BaseC _Item, FieldInfo _Field, int _Index, bool isList = false)
    {
        base.InitWithArray(_Item, _Field, _Index, isList);
        // Always cast to an array, whatever isList says.
        StatModifierRange[] value = (StatModifierRange[])_Field.GetValue(_Item);
        minInput.text = value[_Index].minRange.ToString();
        maxInput.text = value[_Index].maxRange.ToString();
        itemName.text = value[_Index].modifierType.ToString();
        _index = _Index;
    }

    public override void InitWithArray(BaseSO _ItemSO, FieldInfo _Field, int _Index, bool isList = false)
    {
        base.InitWithArray(_ItemSO, _Field, _Index, isList);
        StatModifierRange[] value = (StatModifierRange[])_Field.GetValue(_ItemSO);
        minInput.text = value[_Index].minRange.ToString();
        maxInput.text = value[_Index].maxRange.ToString();
        itemName.text = value[_Index].modifierType.ToString();
        _index = _Index;
    }

    /// <summary>
    /// Empty override: text passed in is ignored, so itemName keeps the modifier type set by Init.
    /// </summary>
    public override void SetTextContent(string _Text)
    {
    }

    /// <summary>
    /// Returns (min, max) as a Vector2, or zero when either input is empty; values are parsed as
    /// int.
    /// </summary>
    public Vector2 GetRange()
    {

        if (maxInput.text == string.Empty || minInput.text == string.Empty) return Vector2.zero;

        int max = int.Parse(maxInput.text);
        int min = int.Parse(minInput.text);

        return new Vector2(min, max);
    }

    /// <summary>
    /// Clamps min down to max; for example, min 8 with max 5 rewrites min to "5", then the pair is
    /// stored.
    /// </summary>
    public void OnValidFieldMin()
    {
        base.ValidValue();
        if (maxInput.text == string.Empty || minInput.text == string.Empty) return;

        int max = int.Parse(maxInput.text);
        int min = int.Parse(minInput.text);
        if (min > max) minInput.text = max.ToString();

        ValidRange();
    }

    /// <summary>
    /// Clamps max up to min; for example, max 2 with min 6 rewrites max to "6".
    /// </summary>
    public void OnValidFieldMax()
    {
        base.ValidValue();
        if (maxInput.text == string.Empty || minInput.text == string.Empty) return;

        int max = int.Parse(maxInput.text);
        int min = int.Parse(minInput.text);
        if (max < min) maxInput.text = min.ToString();

        ValidRange();
    }

    /// <summary>
    /// Array elements are updated in place and the array is reassigned; for a single field, a new
    /// StatModifierRange is built from both inputs and the parsed modifier type, then assigned
    /// whole.
    /// </summary>
    public void ValidRange()
    {
        if (_index >= 0)
        {
            StatModifierRange[] value = null;
            if (_itemSO != null)
            {
                value = (StatModifierRange[])_fieldLinked.GetValue(_itemSO);
                value[_index].minRange = int.Parse(minInput.text);
                value[_index].maxRange = int.Parse(maxInput.text);
                _fieldLinked.SetValue(_itemSO, value);
            }
            else
            {
                value = (StatModifierRange[])_fieldLinked.GetValue(_item);
                value[_index].minRange = int.Parse(minInput.text);
                value[_index].maxRange = int.Parse(maxInput.text);
                _fieldLinked.SetValue(_item, value);
            }
        }
        else
        {
            StatModifierRange value = new StatModifierRange();
            value.minRange = int.Parse(minInput.text);
            value.maxRange = int.Parse(maxInput.text);
            // Enum.Parse is case-sensitive and throws if itemName no longer holds a ModifierType
            // name.
            value.modifierType = (StatModifier.ModifierType)((int)System.Enum.Parse(typeof(StatModifier.ModifierType), itemName.text));

            if (_itemSO != null)
            {
                _fieldLinked.SetValue(_itemSO, value);
            }
            else _fieldLinked.SetValue(_item, value);
        }
    }
}
