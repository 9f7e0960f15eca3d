// Missing game type, written from its callers: the fight scene's UseRessources popup, offering to continue a boss fight for energy or gems.
public class PopUpContinue : PopUpUseRessources
{
}
