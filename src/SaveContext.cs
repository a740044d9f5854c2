using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BrivaTia
{
	/// <summary>
	/// The state of one save pass; start each SerializationHelper.Save of a root object with a new
	/// instance. Collections are told apart by instance, not by content.
	/// </summary>
	public class SaveContext : ISaveContext
	{
		/// <summary>
		/// Compares by reference, so two collections with equal content but separate instances get
		/// separate keys even if their type overrides Equals.
		/// </summary>
		sealed class InstanceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b)
			{
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(object value)
			{
				// Ignores any GetHashCode override so hashing agrees with ReferenceEquals.
				return RuntimeHelpers.GetHashCode(value);
			}
		}

		readonly Dictionary<CloneContext, ConfigKey> _objects = new Dictionary<CloneContext, ConfigKey>();
		readonly HashSet<ConfigKey> _objectKeys = new HashSet<ConfigKey>();
		readonly Dictionary<object, ConfigKey> _collections = new Dictionary<object, ConfigKey>(new InstanceComparer());
		readonly HashSet<ConfigKey> _collectionKeys = new HashSet<ConfigKey>();

		public bool Contains(CloneContext identity)
		{
			return _objects.ContainsKey(identity);
		}

		/// <summary>
		/// Throws when the identity was never added; check Contains first.
		/// </summary>
		public ConfigKey GetRootKey(CloneContext identity)
		{
			return _objects[identity];
		}

		public bool ContainsRootKey(ConfigKey key)
		{
			return _objectKeys.Contains(key);
		}

		/// <summary>
		/// Add throws on an identity already present. The key is also recorded so ContainsRootKey
		/// can answer by key alone.
		/// </summary>
		public void Add(KeyValuePair<CloneContext, ConfigKey> entry)
		{
			_objects.Add(entry.Key, entry.Value);
			_objectKeys.Add(entry.Value);
		}

		public bool ContainsCollection(object collection)
		{
			return _collections.ContainsKey(collection);
		}

		public ConfigKey GetCollectionRootKey(object collection)
		{
			return _collections[collection];
		}

		public bool ContainsCollectionRootKey(ConfigKey key)
		{
			return _collectionKeys.Contains(key);
		}

		public void AddCollection(KeyValuePair<object, ConfigKey> entry)
		{
			_collections.Add(entry.Key, entry.Value);
			_collectionKeys.Add(entry.Value);
		}
	}
}
