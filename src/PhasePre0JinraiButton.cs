// Missing game type, written from its callers: a symbol's jinrai slot in the arena's jinrai choice (shows the jinrai linked to it).
using UnityEngine;
using UnityEngine.UI;

public class PhasePre0JinraiButton : MonoBehaviour
{
    public Image jinraiImage;

    public void Setup(PhasePre0JinraisSelection.JinraiInfo info)
    {
        if (info.allInfos == null)
        {
            DisablePict();
            return;
        }
        jinraiImage.sprite = info.allInfos.icon;
        jinraiImage.enabled = true;
    }

    public void DisablePict()
    {
        jinraiImage.sprite = null;
        jinraiImage.enabled = false;
    }
}
