using System.Collections.Generic;

namespace BrivaTia
{
	/// <summary>
	/// What one load pass has built so far, so that every key that refers to the same saved object
	/// or dictionary yields the same instance.
	/// </summary>
	public interface ILoadContext
	{
		IDictionary<ConfigKey, IFilterSink> LoadedObjects { get; }
		IDictionary<ConfigKey, object> Dictionaries { get; }
	}
}
