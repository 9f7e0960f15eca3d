// Stand-in for the GCM (Google Cloud Messaging) push client used by GCMRegister: registers at once with a fixed local id.
public class GCMClient
{
    public const string LocalRegistrationId = "local-gcm-id";

    private string registrationId = string.Empty;
    private bool registeredOnServer;
    private long registerOnServerLifespan;

    public void Init() { registrationId = LocalRegistrationId; }
    public void Unregister() { registrationId = string.Empty; registeredOnServer = false; }
    public void Update() { }
    public void FixedUpdate() { }

    public bool IsRegistered() { return registrationId.Length > 0; }
    public string GetRegisterationId() { return registrationId; }

    public bool IsRegisteredOnServer() { return registeredOnServer; }
    public void SetRegisteredOnServer(bool registered) { registeredOnServer = registered; }

    public long GetRegisterOnServerLifespan() { return registerOnServerLifespan; }
    public void SetRegisterOnServerLifespan(long lifespan) { registerOnServerLifespan = lifespan; }
}
