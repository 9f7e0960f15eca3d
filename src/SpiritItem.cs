/*
 * Represents one tile in the spirit selection grid. Start shows the avatar for the selected skin
 * and the lock overlay when the spirit isn't owned. Clicking an unowned tile opens
 * SpiritSelector's purchase view, and clicking an owned tile in Detail mode shows its details.
 * Recycle removes the tile from SpiritSelector's list before destroying it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpiritItem : MonoBehaviour, IPointerClickHandler
{
    public UserSpirit userSpirit;
    public Spirit spiritSkin;
    public SpiritStat classStat;
    public Image spiritAvatar;
    public Text spiritName;
    public GameObject lockImage;

    /// <summary>
    /// Static, so all tiles share one value; each tile copies it into _lastSelectedSpiritId in
    /// Update when it changes.
    /// </summary>
    public static int selectedSpiritId = 0;
    private int _lastSelectedSpiritId = -1;

    private void Awake()
    {
        _lastSelectedSpiritId = -1;
    }

    private void Start()
    {
        // Unowned spirits pass an empty skin name to GetAvatar.
        spiritAvatar.sprite = spiritSkin.GetAvatar(userSpirit != null ? userSpirit.GetSelectedSkinName() : string.Empty);
        spiritName.text = spiritSkin.Name;
        RefreshItem();
        SetStars();
    }

    void SetStars()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (_lastSelectedSpiritId != selectedSpiritId)
        {
            _lastSelectedSpiritId = selectedSpiritId;
        }
    }

    public void RefreshItem()
    {
        if (userSpirit == null)
        {
            lockImage.SetActive(true);
            return;
        }
        else
        {
            lockImage.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (userSpirit == null)
        {
            SpiritSelector.instance.spiritPurchase.Show(spiritSkin, this);
            return;
        }

        SpiritSelector.Mode mode = SpiritSelector.instance.mode;
        // Modes other than Detail ignore clicks on owned tiles.
        switch (mode)
        {
            case SpiritSelector.Mode.Detail:
                SpiritSelector.instance.DisplayDetails(this);
                break;
        }
    }

    public void SetEnable(bool enable)
    {
        // Picks up every active Image on the tile and its children, including the tile's own, and
        // tints them all gray or white.
        Image[] imgs = GetComponentsInChildren<Image>();
        if (!enable)
        {
            foreach (Image i in imgs)
            {
                i.color = Color.gray;
            }
        }
        else
        {
            foreach (Image i in imgs)
            {
                i.color = Color.white;
            }
        }
    }

    public void Recycle()
    {
        // The tile is removed from the selector's list before it is destroyed, so the list never
        // holds a destroyed tile.
        SpiritSelector.instance.spirits.Remove(this);
        Destroy(gameObject);
    }
}
