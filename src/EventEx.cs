/*
 * Extension methods that invoke an Action delegate taking zero to three arguments, but only when
 * it is not null. This lets a caller raise an event that has no subscribers without writing its
 * own null check.
 */
#region using

using System;

#endregion

namespace Fenrirex
{
    /// <summary>
    /// Raises an event or callback only when something listens, e.g. EventEx.Raise(OnPick) or
    /// callback.Raise(entry).
    /// </summary>
    public static class EventEx
    {
        public static void Raise(this Action action)
        {
            // The test and the call both read the same parameter, so a handler removed from the
            // caller's field between them still gets this call.
            if (action != null)
                action();
        }

        public static void Raise<T>(this Action<T> action, T arg)
        {
            if (action != null)
                action(arg);
        }

        public static void Raise<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
                action(arg1, arg2);
        }

        public static void Raise<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action != null)
                action(arg1, arg2, arg3);
        }
    }
}
