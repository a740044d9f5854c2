using System.Collections.Generic;

namespace BrivaTia
{
	/// <summary>
	/// The state of one load pass; start each SerializationHelper.Load of a root object with a new
	/// instance.
	/// </summary>
	public class LoadContext : ILoadContext
	{
		readonly Dictionary<ConfigKey, IFilterSink> _loadedObjects = new Dictionary<ConfigKey, IFilterSink>();
		readonly Dictionary<ConfigKey, object> _dictionaries = new Dictionary<ConfigKey, object>();

		public IDictionary<ConfigKey, IFilterSink> LoadedObjects { get { return _loadedObjects; } }

		public IDictionary<ConfigKey, object> Dictionaries { get { return _dictionaries; } }
	}
}
