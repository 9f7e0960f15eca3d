// Missing game type, written from its callers: base of the creator's field editors (DesignerBool, DesignerInt...): remembers which
// field of which item (a set item, a set, a stat modifier, a game setting, an array entry) the editor writes back to.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public abstract class DesignerItem : MonoBehaviour
{
	/// The game setting edited, when the field is a GameSetting's settings array.
	public class GameSettingData
	{
		public int index = -1;
		public Setting setting;
		public GameSetting gameSetting;
	}

	public Text itemName;
	public DesignerTool designer;

	protected FieldInfo _fieldLinked;
	protected BaseC _item;
	protected BaseSO _itemSO;
	protected StatModifier _statItem;
	protected int _index = -1;
	protected bool _isList;
	protected GameSettingData gameSettingData = new GameSettingData();

	public virtual void Init(BaseC _Item, FieldInfo _Field)
	{
		_item = _Item;
		_fieldLinked = _Field;
	}

	public virtual void Init(BaseSO _ItemSO, FieldInfo _Field)
	{
		_itemSO = _ItemSO;
		_fieldLinked = _Field;
	}

	public virtual void Init(StatModifier _StatItem, FieldInfo _Field)
	{
		_statItem = _StatItem;
		_fieldLinked = _Field;
	}

	public virtual void InitWithArray(BaseC _Item, FieldInfo _Field, int _Index, bool isList = false)
	{
		_item = _Item;
		_fieldLinked = _Field;
		_index = _Index;
		_isList = isList;
	}

	public virtual void InitWithArray(BaseSO _ItemSO, FieldInfo _Field, int _Index, bool isList = false)
	{
		_itemSO = _ItemSO;
		_fieldLinked = _Field;
		_index = _Index;
		_isList = isList;
	}

	public virtual void InitGameSetting(BaseC _Item, FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index)
	{
		_item = _Item;
		_fieldLinked = _Field;
		gameSettingData = new GameSettingData { index = _Index, setting = _Setting, gameSetting = _GameSetting };
	}

	public virtual void InitGameSetting(BaseSO _ItemSO, FieldInfo _Field, GameSetting _GameSetting, Setting _Setting, int _Index)
	{
		_itemSO = _ItemSO;
		_fieldLinked = _Field;
		gameSettingData = new GameSettingData { index = _Index, setting = _Setting, gameSetting = _GameSetting };
	}

	/// Writes the edited value back; the editors do it for their type.
	public virtual void ValidValue()
	{
	}

	public virtual void SetTextContent(string _Text)
	{
		itemName.text = _Text;
	}
}
