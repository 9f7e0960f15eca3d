// Missing game type, written from its callers: the sentences and emotes that can be sent after a fight (P4TalkManager).
using System.Collections.Generic;

public class P4Talks : MultiItemSO
{
    public List<P4Talk> list = new List<P4Talk>();
}
