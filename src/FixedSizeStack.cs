// Missing game type, written from its callers: a stack that forgets its oldest entries beyond a size (menu history).
using System.Collections.Generic;

public class FixedSizeStack<T>
{
    private readonly int _size;
    private readonly LinkedList<T> _items = new LinkedList<T>();

    public FixedSizeStack(int size)
    {
        _size = size;
    }

    public void Push(T item)
    {
        _items.AddLast(item);
        if (_items.Count > _size)
            _items.RemoveFirst();
    }

    /// The last pushed item, removed; default(T) when empty.
    public T Pop()
    {
        if (_items.Count == 0)
            return default(T);
        T item = _items.Last.Value;
        _items.RemoveLast();
        return item;
    }

    public T Peek()
    {
        return _items.Count == 0 ? default(T) : _items.Last.Value;
    }
}
