using System.Collections.Generic;

namespace BrivaTia
{
	/// <summary>
	/// What one save pass has written so far: the first key of every saved object (by its identity)
	/// and of every saved collection or dictionary (by instance).
	/// </summary>
	public interface ISaveContext
	{
		bool Contains(CloneContext identity);
		ConfigKey GetRootKey(CloneContext identity);
		bool ContainsRootKey(ConfigKey key);
		void Add(KeyValuePair<CloneContext, ConfigKey> entry);
		bool ContainsCollection(object collection);
		ConfigKey GetCollectionRootKey(object collection);
		bool ContainsCollectionRootKey(ConfigKey key);
		void AddCollection(KeyValuePair<object, ConfigKey> entry);
	}
}
