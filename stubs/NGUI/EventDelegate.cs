// Stand-in for NGUI: EventDelegate (a callback kept in lists that widgets run on their events).
using System;
using System.Collections.Generic;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    /// <summary>For copies made by Instantiate: as in Unity, a code callback is not copied.</summary>
    private EventDelegate()
    {
    }

    public EventDelegate(Callback callback)
    {
        this.callback = callback;
    }

    public void Execute()
    {
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>Replaces the whole list with this one callback.</summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    /// <summary>Runs every delegate of the list in order; callbacks may change the list while it runs.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Execute();
        }
    }
}
