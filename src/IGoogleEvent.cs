// Missing game type, written from its callers: a screen that reports Google Play Games events (forge, recycle, purchases...).
using System;

public interface IGoogleEvent
{
    event Action<GoogleEvents.GoogleEventType, int> checkGoogleEvent;

    bool CheckEventCompleted(GoogleEvents.GoogleEventType eventType);
}
