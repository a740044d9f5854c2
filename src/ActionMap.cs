/*
 * Maps string keys to actions. A lookup for an absent key returns the default action, which is a
 * no-op when the constructor gets none.
 */
using System;
using System.Collections.Generic;

namespace BrivaTia
{
    internal class ActionMap : Dictionary<string, Action>
    {
        private readonly Action _defaultAction;

        public ActionMap(Action defaultAction = null)
        {
            _defaultAction = defaultAction ?? new Action(EmptyAction.Nop);
        }
        public Action GetAction(string key)
        {
            if (!ContainsKey(key))
            {
                return _defaultAction;
            }
            return this[key];
        }
    }
}
