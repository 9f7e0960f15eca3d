// Missing game type, written from its callers: the handler of a finished spirit animation (KO, jinrai intro).
public delegate void AnimationEventHandler(SpiritAnimation animation);
