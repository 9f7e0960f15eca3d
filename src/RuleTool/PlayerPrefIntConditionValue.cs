/*
 * Takes its integer from PlayerPrefs under a stored key, and the string constructor treats its
 * argument as that key rather than as a number.
 */
using UnityEngine;    
    
namespace RuleTool
{ 
    [System.Serializable]
    public class PlayerPrefIntConditionValue : IntConditionValue
    {
        public string playerPrefKey;

        public PlayerPrefIntConditionValue()
        {
            playerPrefKey = string.Empty;
        }

        /// <summary>
        /// Passing "0" to the base constructor keeps int.Parse from running on the key text.
        /// </summary>
        public PlayerPrefIntConditionValue(string value) : base("0")
        {
            this.playerPrefKey = value;
        }

        protected override void RefreshValue()
        {
            // This needs both a GameManager instance and an existing key; otherwise intValue is -1
            // and Value is null, so a missing key is not read as GetInt's default of 0.
            if (GameManager.instance != null && PlayerPrefs.HasKey(playerPrefKey))
            {
                this.value = intValue = PlayerPrefs.GetInt(playerPrefKey);
            }
            else
            {
                intValue = -1;
                value = null;
            }
        }
    }
}
