/*
 * Static registry that maps integer ids to BoxController handlers. Initialize must run first:
 * until then Register, Unregister and Clear silently do nothing, and Handlers returns null.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace BrivaTia
{
    internal static class HandlerRegistry
    {
        private static bool isInitialized = false;

        private static Dictionary<int, BoxController> handlers;

        public static void Initialize()
        {
            // Calling Initialize again replaces the dictionary, which drops every earlier
            // registration.
            handlers = new Dictionary<int, BoxController>();
            isInitialized = true;
        }

        public static void Register(int id, BoxController handler)
        {
            if (!isInitialized)
                return;
            // Add throws if the id is already registered; it does not overwrite.
            handlers.Add(id, handler);
        }

        public static void Unregister(BoxController handler)
        {
            if (!isInitialized)
                return;
            // Single throws unless exactly one id maps to a handler equal to this one by ==. An
            // unregistered handler, or one under two ids, fails here.
            int key = handlers.Keys.Single(k => handlers[k] == handler);
            handlers.Remove(key);
        }

        public static Dictionary<int, BoxController> Handlers
        {
            get { return handlers; }
        }

        public static void Clear()
        {
            if (!isInitialized)
                return;
            handlers.Clear();
        }
    }
}
