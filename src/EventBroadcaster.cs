/*
 * Extension methods that invoke ChildrenHandler and ChangeHandler delegates with the given
 * arguments and do nothing when the delegate is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BrivaTia
{
    internal static class EventBroadcaster
    {
        public static void OnChange(this ChildrenHandler onChange, IDescribable sinkNode, IEnumerable<IDescribable> sourceNodes)
        {
            // Copying to a local first means the null test and the call see the same delegate
            // reference.
            var onChange1 = onChange;
            if (onChange1 != null)
            {
                onChange1(sinkNode, sourceNodes);
            }
        }
        public static void OnChange(this ChangeHandler onChange, Type sender, IDescribable item, PropertyChangedEventArgs eventArgs)
        {
            var onChange1 = onChange;
            if (onChange1 != null)
            {
                onChange1(sender, item, eventArgs);
            }
        }
    }
}
