/*
 * Takes its integer from the current player's level through GameManager.instance instead of from
 * the serialized value.
 */
namespace RuleTool
{
    [System.Serializable]
    public class PlayerLevelConditionValue : IntConditionValue
    {
        public PlayerLevelConditionValue() { }

        public PlayerLevelConditionValue(string value) : base(value) { }

        protected override void RefreshValue()
        {
            if (GameManager.instance != null)
            {
                this.value = intValue = GameManager.instance.playerProfil.user.level.Level;
            }
            else
            {
                // Without a GameManager instance, intValue becomes -1 and Value becomes null.
                intValue = -1;
                value = null;
            }
        }
    }
}
