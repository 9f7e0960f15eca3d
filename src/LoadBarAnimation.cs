// Missing game type, written from its callers: the symbol load bar; a tap on its symbol (SymbolLoadBar) destroys it.
using System.Collections;
using UnityEngine;

public class LoadBarAnimation : MonoBehaviour
{
    public static LoadBarAnimation Instance;

    // The symbol shown on the bar.
    public GameObject symbol;

    void Awake()
    {
        Instance = this;
    }

    public IEnumerator DestroySymbol(float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        if (symbol != null)
        {
            Destroy(symbol);
            symbol = null;
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
