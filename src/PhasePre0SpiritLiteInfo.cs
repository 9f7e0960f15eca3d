using UnityEngine;
using UnityEngine.UI;

public class PhasePre0SpiritLiteInfo : MonoBehaviour
{
    public Sprite attackBackgroung;
    public Sprite magicBackgroung;
    public Sprite defenseBackgroung;

    public Image skin;

    private UserSpirit _Infos;

    public PhasePre0Manager manager;
    public PhasePre0SpiritSelection spiritSelector;
    public Image background;
    int id = -1;
    int userId = -1;
    public Image highlight;

    public void Setup(UserSpirit _Infos)
    {
        this._Infos = _Infos;
        Spirit _spirit = GameManager.instance.spirits.GetFromId(_Infos.spiritId);
        if (_spirit == null)
        {
#if UNITY_EDITOR
            Debug.LogError("Impossible to find spirit with id = " + _Infos.spiritId + " : check data or refresh data");
#endif
            return;
        }
        skin.sprite = _spirit.GetAvatar(_Infos.GetSelectedSkinName());
        name = _spirit.name;
        id = _Infos.spiritId;
        userId = _Infos.id;
        JinRaiType _type = GameManager.instance.JinraiTypes.GetFromId(_spirit.jinraiAffinity);

        if(_type == null)
        {
#if UNITY_EDITOR
            Debug.LogError("Spirit " + _spirit.name + " name="+_spirit.name+". Has no Jinrai type with id =  " + _spirit.jinraiAffinity);
#endif
            return;
        }

        switch (_type.category)
        {
            case JinRaiCategory.Attack:
                background.sprite = attackBackgroung;
                break;
            case JinRaiCategory.Defense:
                background.sprite = defenseBackgroung;
                break;
            case JinRaiCategory.Magic:
                background.sprite = magicBackgroung;
                break;
            case JinRaiCategory.None:
            default:
                background.sprite = attackBackgroung;
                break;
        }

        if(TutorialManager.IsPresent && _Infos.Name != "Fifo")
        {
            skin.color = new Color(0.8f, 0.8f, 0.8f, 0.5f);
            GetComponent<Button>().interactable = false;
        }
    }

    private void Update()
    {
        if (manager != null)
        {
            if (highlight.enabled == false && manager.currentSpiritId == id)
            {
                highlight.enabled = true;
            }
            else if (highlight.enabled == true && manager.currentSpiritId != id)
            {
                highlight.enabled = false;
            }
        }
    }

    public void ChangeCurrentSpirit()
    {
        Spirit _spirit = GameManager.instance.spirits.GetFromId(_Infos.spiritId);
        if (_spirit == null)
        {
#if UNITY_EDITOR
            Debug.LogError("Impossible to find spirit with id = " + _Infos.spiritId + " : check data or refresh data");
#endif
            return;
        }
        manager.currentSpiritSkin.sprite = _spirit.GetSkin(_Infos.GetSelectedSkinName());
        manager.currentSpiritName.text = name;
        manager.currentSpiritId = id;
        manager.currentSpiritUserId = userId;
        manager.UpdatePolygonStat(_Infos);
        manager.UpdateJinraiButtons();
        spiritSelector.UpdateSpiritAffinity();
    }
}
