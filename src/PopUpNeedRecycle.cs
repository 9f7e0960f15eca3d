/*
 * Shows a missing resource amount as plain text and registers the currency image's texture with
 * TextureMemoryManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpNeedRecycle : PopUpInfo
{
    public Image currencyImage = null;
    public Text amountText = null;

    public void SetMissingRessources(int ressource, Currencies.Currency currency)
    {
        TextureMemoryManager.AddTextureStatic(currencyImage.sprite.texture);
        amountText.text = string.Empty + ressource;
    }
}
