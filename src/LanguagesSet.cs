// Missing game type, written from its callers: the languages offered by PopUpLanguage.
using System.Collections.Generic;

public class LanguagesSet : MultiItemSO
{
    public List<BaseLanguages> list = new List<BaseLanguages>();

    public override void Add(BaseC item)
    {
        list.Add((BaseLanguages)item);
    }

    public override void Remove(BaseC item)
    {
        list.Remove((BaseLanguages)item);
    }
}
