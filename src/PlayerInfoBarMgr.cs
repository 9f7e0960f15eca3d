/*
 * Player info bar showing level, name, XP progress and avatar, filled once in Start. Clicking the
 * avatar opens a scrollable popup of winnable, non-default avatars; picking one previews it at
 * once, validating saves and commits it to the global profile, and closing restores the previous
 * sprite unless it was validated. Finger gestures are disabled while the popup is open and enabled
 * again when it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerInfoBarMgr : MonoBehaviour
{
    #region Global Mgr
    public PlayerProfil     playerProfil;
    public UserSpirits      userSpirits;
    public Avatars          avatars;
    #endregion
    
    #region Player Textual Variables

    public Text             playerLevelTxt;
    public Text             playerName;
    public Image            playerAvatar;

    #endregion

    #region visual component
    public UnityEngine.UI.Image         fillXpBar;
    public UnityEngine.UI.Text          percentFillingXpBar;
    #endregion
    
    /// <summary>
    /// These hold selection state for a single avatar popup; they are reset when the popup opens
    /// and again when it closes.
    /// </summary>
    private int                 _lastAvatarId;
    private UnityEngine.Sprite  _oldAvatar;
    private bool                _validate;

    void Awake ()
    {
    }

    void    Start()
    {
        FillInfo();
    }

    private void    FillInfo ()
    {
        playerLevelTxt.text = playerProfil.user.level.Level.ToString();

        playerName.text = playerProfil.user.userName;

        fillXpBar.fillAmount = playerProfil.user.level.GetPercentLvlProgress();
        // The fill ratio is shown as a two-digit-minimum percentage: 0.456 gives "46%", 0.05 gives
        // "05%" and 1.0 gives "100%".
        percentFillingXpBar.text = (fillXpBar.fillAmount * 100).ToString("00") + "%";

        Sprite resource = avatars.GetFromId(playerProfil.user.avatarId);
        // When no sprite matches the avatar id, the sprite already on the image is kept.
        if (resource != null)
        {
            playerAvatar.sprite = resource;
        }
    }

    /// <summary>
    /// Raises the avatar click event.
    /// </summary>
    public void OnAvatarClick()
    {
        PopUpManager    pm = PopUpManager.Instance;
        string          title = TranslationManager.GetTranslationStatic("AvatarTitle", "Profil");
        PopUpScrollable scroll = pm.Show(PopUpManager.PopUpType.Scrollable, string.Empty, title) as PopUpScrollable;
        // This local reads the global avatar list, not the inspector field used by FillInfo.
        Avatars         avatars = GameManager.instance.avatars;
        List<PopUpScrollable.ScrollableObject>  scrollables = new List<PopUpScrollable.ScrollableObject>();

        for (int it = 0; it < avatars.list.Count; it++)
        {
            if (avatars.list[it].isDefault == false && avatars.list[it].winnable == true)
            {
                scrollables.Add(new PopUpScrollable.ScrollableObject()
                                {
                                    objectId = avatars.list[it].id,
                                    img = avatars.list[it].Icon
                                });
            }
        }

        scroll.LoadScrollabledList(scrollables, OnAvatarChanged, OnAvatarValidate);
        scroll.SetCloseCallBack(OnAvatarCancel);
        // The current sprite is saved so that a close without validating can restore it, and -1
        // marks that nothing has been picked yet.
        _oldAvatar = playerAvatar.sprite;
        _lastAvatarId = -1;
        _validate = false;

        FingerGestures.Instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Raises the avatar changed event.
    /// </summary>
    /// <param name="item">Item.</param>
    private void OnAvatarChanged(PopUpScrollable.ScrollableObject item)
    {
        _lastAvatarId = item.objectId;
        playerAvatar.sprite = item.img;
    }

    /// <summary>
    /// Raises the avatar validate event.
    /// </summary>
    private void OnAvatarValidate()
    {
        _validate = true;
        // Writes to the global profile and commits it, while FillInfo reads the inspector profile
        // field.
        GameManager.instance.playerProfil.user.avatarId = _lastAvatarId;
        GameManager.instance.playerProfil.Commit();
    }

    /// <summary>
    /// Raises the avatar cancel event.
    /// </summary>
    private void OnAvatarCancel()
    {
        // The close callback also runs after a validation, so the flag decides whether the preview
        // is kept or reverted.
        if (_validate == false)
        {
            playerAvatar.sprite = _oldAvatar;
        }
        _validate = false;
        _lastAvatarId = -1;
        _oldAvatar = null;
        FingerGestures.Instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void    OnDestroy()
    {
        // Drops references and sprite assignments so nothing is held after the bar is destroyed.
        playerProfil = null;
        userSpirits = null;
        avatars = null;
        playerLevelTxt = null;
        playerName = null;
        percentFillingXpBar = null;
        playerAvatar.sprite = null;
        playerAvatar = null;
        fillXpBar.sprite = null;
        fillXpBar = null;
        _oldAvatar = null;
    }
}
