// Missing game type, written from its callers: the passive bonus choice before a fight (arena) and after it (Phase4Bonus).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PhasePre0BonusSelection : MonoBehaviour
{
    // One button per passive bonus the player owns.
    public Button bonusItemPrefab;
    public RectTransform bonusParent;
    public Image selectedBonusIcon;
    public Text selectedBonusName;

    readonly List<Button> _items = new List<Button>();

    /// <summary>
    /// Deinit runs first, so calling this twice does not duplicate buttons. A button is made only
    /// for an owned bonus whose count is above zero and whose id resolves to a bonus.
    /// </summary>
    public void CreatePanel()
    {
        Deinit();
        GameManager gm = GameManager.instance;
        if (gm.userPassiveBonuses != null)
        {
            foreach (UserPassiveBonus owned in gm.userPassiveBonuses.list)
            {
                PassiveBonus bonus = gm.passiveBonuses.GetFromId(owned.passiveBonusId);
                if (bonus == null || owned.count <= 0)
                    continue;
                Button item = Instantiate(bonusItemPrefab);
                item.transform.SetParent(bonusParent, false);
                item.name = "Bonus" + bonus.id;
                Image icon = item.GetComponent<Image>();
                if (icon != null)
                    icon.sprite = bonus.icon;
                // Copying the id into a local gives each button's listener its own value.
                int bonusId = bonus.id;
                item.onClick.AddListener(() => SelectBonus(bonusId));
                item.gameObject.SetActive(true);
                _items.Add(item);
            }
        }
        ShowSelected();
    }

    /// Chooses the passive bonus used in the next fight (-1: none).
    public void SelectBonus(int passiveBonusId)
    {
        // Writes straight to the player's profile; the icon and name refresh right after.
        GameManager.instance.playerProfil.user.passiveId = passiveBonusId;
        ShowSelected();
    }

    public void Deinit()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i] != null)
                Destroy(_items[i].gameObject);
        }
        _items.Clear();
    }

    void ShowSelected()
    {
        PassiveBonus selected = GameManager.instance.passiveBonuses.GetFromId(GameManager.instance.playerProfil.user.passiveId);
        // When the stored id matches no bonus, the icon is hidden and the name is emptied.
        selectedBonusIcon.enabled = selected != null;
        selectedBonusIcon.sprite = selected != null ? selected.icon : null;
        selectedBonusName.text = selected != null ? selected.GetTranslatedName() : string.Empty;
    }
}
