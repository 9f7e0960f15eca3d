// Missing game type, written from its callers: the value an IA rule premise is about.
namespace IALogic
{
    public enum LinguisticVariable
    {
        Health
    }
}
