// Missing game type, written from its callers: the search key sent to profil/GetProfils.
using System;

[Serializable()]
public class ProfilS
{
    public String gameId;
}
