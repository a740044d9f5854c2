/*
 * Extension helpers for running delegates. Apply runs an action on an item and returns the item
 * for chaining. The UseAction overloads skip null delegates, and the Safe variants route thrown
 * exceptions to a handler.
 */
using System;

namespace BrivaTia
{
    public static class ChangeNotifier
    {
        public static T Apply<T>(this T item, Action<T> action)
        {
            action(item);
            return item;
        }
        public static void UseAction<T>(this Action<T> action, T item)
        {
            if (action != null) action(item);
        }
        public static void UseAction<T1, T2>(this Action<T1, T2> action, T1 item1, T2 item2)
        {
            if (action != null) action(item1, item2);
        }
        public static void UseAction(this Action action)
        {
            if (action != null) action();
        }

        /// <summary>
        /// A null action is skipped by UseAction, so the handler only sees exceptions raised inside
        /// the action.
        /// </summary>
        public static void UseActionSafe<T>(this Action<T> action, T item, Action<Exception> exception)
        {
            try
            {
                action.UseAction(item);
            }
            catch (Exception e)
            {
                exception(e);
            }
        }
        public static T UseFuncSafe<T1, T>(this Func<T1, T> action, T1 item, Action<Exception> exception)
        {
            try
            {
                return action(item);
            }
            catch (Exception e)
            {
                exception(e);
            }
            // Reached only after the handler ran, so a failure returns default(T), such as null or
            // 0.
            return default(T);
        }
    }
}
