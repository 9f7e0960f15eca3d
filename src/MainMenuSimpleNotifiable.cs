/*
 * Base holding the badge Image that each notifiable subclass enables or disables.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSimpleNotifiable : MonoBehaviour
{
    public Image notifObject;
}
