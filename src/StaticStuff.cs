/*
 * Declares process-wide string-to-int dictionaries reached through their classes. The fields have
 * no initializer, so each stays null until assigned, and the classes are not static, though their
 * instances hold no state.
 */
namespace BrivaTia
{
    using System.Collections.Generic;

    internal class SymbolTables
    {
        internal static System.Collections.Generic.Dictionary<string, int> Names;
        internal static System.Collections.Generic.Dictionary<string, int> Keys;
        internal static System.Collections.Generic.Dictionary<string, int> Values;
        internal static System.Collections.Generic.Dictionary<string, int> Indexes;
        internal static System.Collections.Generic.Dictionary<string, int> Labels;
    }
    internal class LookupCache
    {
        internal static System.Collections.Generic.Dictionary<string, int> Names;
    }
    internal class ResultCache
    {
        internal static System.Collections.Generic.Dictionary<string, int> Results;
    }
}
