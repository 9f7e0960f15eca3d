// Missing game type, written from its callers: one jinrai of the arena's jinrai list; a click links it to the chosen symbol.
using UnityEngine;
using UnityEngine.UI;

public class PhasePre0JinraiLiteInfo : MonoBehaviour
{
    public PhasePre0JinraisSelection jinraiSelection;
    public PhasePre0JinraisSelection.JinraiInfo jinraiInfo;

    public Image jinraiSkin;
    public Text jinraiName;
    public Text jinraiDescription;
    public GameObject equipedObject;
    public GameObject improvementObject;

    public void Setup(PhasePre0JinraisSelection.JinraiInfo info)
    {
        jinraiInfo = info;
        jinraiSkin.sprite = info.allInfos.icon;
        // Jinrais not learned yet are shown greyed.
        jinraiSkin.color = info.infos != null ? Color.white : Color.gray;
        jinraiName.text = info.allInfos.Name;
        jinraiDescription.text = info.description;
        SetEquiped(false);
        HideImprovement();
    }

    public void SetEquiped(bool equiped)
    {
        equipedObject.SetActive(equiped);
    }

    public void HideImprovement()
    {
        improvementObject.SetActive(false);
    }

    public void OnClick()
    {
        if (jinraiInfo.infos == null)
        {
            // Not learned: show what it does.
            improvementObject.SetActive(!improvementObject.activeSelf);
            return;
        }
        jinraiSelection.SetAnimatedJinrai(gameObject);
        jinraiSelection.LinkJinrai(ref jinraiInfo);
    }
}
