/*
 * Ordered handler list that ignores adding an item already present (compared by Equals through
 * IndexOf). Count and the indexer expose it, and the indexer setter replaces an entry without that
 * check.
 */
using System;
using System.Collections.Generic;


public class EventHandlers<T>
{
    List<T> handlers = new List<T>();

    public void AddHandler(T item)
	{
		if (handlers.IndexOf (item) == -1) {
			handlers.Add (item);
		}
    }
    public void RemoveHandler(T item)
	{
		handlers.Remove (item);
    }
    public void Clear()
    {
        handlers.Clear();
    }

    public int Count
    {
        get { return handlers.Count; }
    }

    public T this[int key]
    {
        get { return handlers[key]; }
        set { handlers[key] = value; }
    }
}
