/*
 * Keeps a process-wide registry of factories keyed by type name and version, and uses it to
 * rebuild objects from an IArchive. Load reads the stored type name and, for persistent archives,
 * the version, then picks a factory, creates the instance and records it in the load context
 * before filling it. Save records each object's Metadata in the save context, so a second
 * encounter under another key writes a label pointing to the first key. Collections and
 * string-keyed dictionaries are stored under derived keys with one indexed entry per element.
 * Version is a plain major/minor pair, and KeyPart encodes and parses a single key segment that
 * uses '#' as its control character.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaTia
{
	/// <summary>
	/// A static class containing the load and save methods.
	/// </summary>
	public static class SerializationHelper
	{
		#region private constants

		/// <summary>
		/// Appended to each dictionary entry key to form the key under which the entry's value
		/// object is saved.
		/// </summary>
		private const string ValueSuffix = "V";
		/// <summary>
		/// Appended to each dictionary entry key to form the key under which the entry's string key
		/// is stored.
		/// </summary>
		private const string KeySuffix = "K";

		#endregion

		#region private static members

		/// <summary>
		/// Maps a type name to every (version, factory) pair registered for it, in registration
		/// order; RegisterCreator fills it and Load reads it.
		/// </summary>
		private static readonly Dictionary<string,List<Tuple<Version, Factory>>> _registeredCreatorMethods = new Dictionary<string,List<Tuple<Version, Factory>>>();

		#endregion

		#region registration

		/// <summary>
		/// Adds information about a specific type to a static dictionary so that it can be loaded.
		/// </summary>
		/// <param name="type">The type name.</param>
		/// <param name="version">The Version information of the type.</param>
		/// <param name="instanceCreator">A method that creates new instances of the object type.</param>
		public static void RegisterCreator(string type, Version version, Factory instanceCreator)
		{
			// A null factory is rejected before the registry is touched.
			if (instanceCreator != null)
			{
				if (_registeredCreatorMethods.ContainsKey(type))
				{
					bool isAlreadyRegistered = false;
					foreach (Tuple<Version, Factory> tup in _registeredCreatorMethods[type])
					{
						// Registrations are matched on major and minor version only; registering
						// the same factory again is ignored, while a different factory for the
						// same pair throws.
						if (tup.Item1.MajorVersion == version.MajorVersion && tup.Item1.MinorVersion == version.MinorVersion)
						{
							if (tup.Item2 != instanceCreator)
							{
								throw new Exception("A different instance creator has already been registered for type \"" + type + "\", Version " + version.MajorVersion + "." + version.MinorVersion + ".");
							}
							else
							{
								// instance creator is already registered - ignore it
								isAlreadyRegistered = true;
							}
						}
					}
					if (!isAlreadyRegistered)
					{
						// Appending keeps registration order, which matters because non-persistent
						// loads take the first entry.
						_registeredCreatorMethods[type].Add(new Tuple<Version, Factory>(version, instanceCreator));
					}
				}
				else
				{
					List<Tuple<Version, Factory>> tempList = new List<Tuple<Version, Factory>>();
					tempList.Add(new Tuple<Version, Factory>(version, instanceCreator));
					_registeredCreatorMethods.Add(type, tempList);
				}
			}
			else
			{
				throw new Exception("The instance creator delegate must not be null.");
			}
		}


		/// <summary>
		/// Checks if a specific instance creator is already registered
		/// </summary>
		public static bool IsCreatorRegistered(string type, Version version, Factory instanceCreator)
		{
			if (!_registeredCreatorMethods.ContainsKey(type))
				return false;

			foreach (Tuple<Version, Factory> tup in _registeredCreatorMethods[type])
			{
				// Returns on the first entry with the same major and minor, true only when it
				// holds this very factory.
				if (tup.Item1.MajorVersion == version.MajorVersion && tup.Item1.MinorVersion == version.MinorVersion)
				{
					return (tup.Item2 == instanceCreator);
				}
			}
			return false;
		}

		#endregion

		#region key management

		/// <summary>
		/// An entry counts as present if it holds data, is an empty entry (a reference to another
		/// key) or carries a null marker.
		/// </summary>
		public static bool Exists(IArchive dicLoad, ConfigKey rootKey)
		{
			if (dicLoad.Exists(rootKey))
				return true;
			else
			{
				if (dicLoad.IsEmptyEntry(rootKey))
					return true;
				else
					return dicLoad.IsNullEntry(rootKey);
			}
		}


		/// <summary>
		/// Loads an object from a specific part of the dictionary.
		/// </summary>
		/// <param name="dicLoad">The dictionary from which the object is to be loaded</param>
		/// <param name="rootKey">The key indicating the position in the dictionary from which the object is to be loaded</param>
		/// <param name="loadHelpData">Holds all already loaded objects, and receives all newly loaded objects.</param>
		/// <returns>The loaded object.</returns>
		public static IFilterSink Load(IArchive dicLoad, ConfigKey rootKey, ILoadContext loadHelpData)
		{
			// The null and reference checks below depend on this, and a key with none of the three
			// entry kinds is an error.
			if (!Exists(dicLoad, rootKey))
				throw new Exception("The dictionary to load from does not contain an entry with the key \"" + rootKey + "\".");

			// A null marker is handled before the cache lookup, so null never enters
			// LoadedObjects.
			if (dicLoad.IsNullEntry(rootKey))
				return null;

			// An object already built under this key is returned again, so shared references load
			// as one instance.
			if (loadHelpData.LoadedObjects.ContainsKey(rootKey))
			{
				return loadHelpData.LoadedObjects[rootKey];
			}

			// An empty entry refers to another key; the object is loaded and cached under that
			// target key, not under rootKey.
			if (dicLoad.IsEmptyEntry(rootKey))
			{
				ConfigKey referencedKey = dicLoad.ResolveKey(rootKey);
				return Load(dicLoad, referencedKey, loadHelpData);
			}

			// first lets determine the type of the object to be loaded. 
			string type = dicLoad.ReadString(rootKey);

			if (!_registeredCreatorMethods.ContainsKey(type))
				throw new Exception("The requested type \"" + type + "\" has not been registered in the LoadSaveObjectManagement.");


			Factory instanceCreator;
			if (dicLoad.IsPersistent)
			{
				// The stored major and minor versions are read back from the entry and compared
				// against the registered versions.
				int v1 = dicLoad.ReadSize(rootKey),
					v2 = dicLoad.ReadCount(rootKey);
				Version ver = new Version(v1, v2);
				List<Tuple<Version, Factory>> possibleCreators = new List<Tuple<Version, Factory>>();
				foreach (Tuple<Version, Factory> tup in _registeredCreatorMethods[type])
					if (tup.Item1.MajorVersion == ver.MajorVersion)
						possibleCreators.Add(tup);
				// Only factories with the same major version are acceptable, and none at all is an
				// error.
				if (possibleCreators.Count == 0)
					throw new Exception("The requested type \"" + type + "\" has been registered in the LoadSaveObjectManagement, but does not match the requested major version " + ver.MajorVersion + ".");

				Tuple<Version, Factory> foundTup = null, topTup = null;
				// Starting at Int32.MinValue guarantees the first candidate becomes topTup, so
				// topTup is never null here.
				int topMinor = Int32.MinValue;
				foreach (Tuple<Version, Factory> tup in possibleCreators)
				{
					// An exact minor match wins; otherwise the highest registered minor is used,
					// e.g. stored 2.1 with 2.0 and 2.3 registered picks 2.3.
					if (tup.Item1.MinorVersion == ver.MinorVersion)
						foundTup = tup;
					if (tup.Item1.MinorVersion >= topMinor)
					{
						topMinor = tup.Item1.MinorVersion;
						topTup = tup;
					}
				}
				if (foundTup != null)
					instanceCreator = foundTup.Item2;
				else
					instanceCreator = topTup.Item2;
			}
			else
				instanceCreator = _registeredCreatorMethods[type].First().Item2;

			// The new instance goes into LoadedObjects before Apply runs, so references back to it
			// that are read during Apply find it in the cache.
			IDeserializable loadedObject = instanceCreator.Invoke();
			loadHelpData.LoadedObjects.Add(rootKey, loadedObject);

			loadedObject.Apply(dicLoad, rootKey, loadHelpData);
			return loadedObject;
		}

		public static void Save(
			IFilterSource objectToSave,
			IArchive dicSave,
			ConfigKey rootKey,
			ISaveContext saveHelpData)
		{
			// A null object is written as a null marker at rootKey.
			IFilterSource lslt = objectToSave;
			if (lslt != null)
			{
				// An object already saved (identified by its Metadata) at another key becomes a
				// label holding that key's text; at the same key nothing is written.
				if (saveHelpData.Contains(lslt.Metadata))
				{
					if (rootKey != saveHelpData.GetRootKey(lslt.Metadata))
					{
						dicSave.WriteLabel(rootKey, saveHelpData.GetRootKey(lslt.Metadata).ToText());
						return;
					}
				}
				else
				{
					// A key may hold only one object, so reusing a key for a different object
					// throws.
					if (saveHelpData.ContainsRootKey(rootKey))
						throw new Exception("Another object has already been saved under the key \"" + rootKey.ToText() + "\".");

					// The object is registered before Attach, so nested references back to it are
					// written as labels instead of being saved again.
					saveHelpData.Add(new KeyValuePair<CloneContext,ConfigKey>(objectToSave.Metadata, rootKey));
					
					// The title is written first so Load can look up the matching factory from it.
					dicSave.WriteString(rootKey, objectToSave.Title);
					
					// The version is written only for persistent archives, matching the condition
					// under which Load reads it.
					if (dicSave.IsPersistent)
					{
						dicSave.WriteInt(rootKey, objectToSave.Owner.MajorVersion);
						dicSave.WriteSize(rootKey, objectToSave.Owner.MinorVersion);
					}
					
					lslt.Attach(dicSave, rootKey, saveHelpData);
					return;
				}
			}
			else
				dicSave.WriteNull(rootKey);
		}


		#endregion

		#region load / save of collections

		/// <summary>
		/// Checks the derived collection key for data or a reference; a null marker does not count
		/// here.
		/// </summary>
		public static bool IsNestedPresent(IArchive dicLoad, ConfigKey rootKey)
		{
			ConfigKey newKey = rootKey.ToCollectionKey();
			if (dicLoad.Contains(newKey))
				return true;
			else
				return dicLoad.IsEmptyEntry(newKey);
		}

		// load collection of loadable objects
		public static void LoadCollection<_ReturnType>(
			ICollection<_ReturnType> loadToCollection,
			IArchive dicLoad,
			ConfigKey rootKey,
			ILoadContext loadHelpData)
			where _ReturnType : IFilterSink
		{
			// Unlike LoadDictionary, a missing collection throws rather than returning null.
			if (!IsNestedPresent(dicLoad, rootKey))
				throw new Exception("The dictionary to load from does not contain an entry with the key \"" + rootKey.ToText() + "\".");

			ConfigKey newKey = rootKey.ToCollectionKey();
			// A referenced collection is loaded by recursing with the resolved key.
			if (dicLoad.IsEmptyEntry(newKey))
				LoadCollection<_ReturnType>(loadToCollection, dicLoad, dicLoad.ResolveKey(newKey), loadHelpData);
			else
			{
				// in this variant, there is no designated "count" specified
				// We thus iterate until the entry with the given key (i.e. rootKey + "#i")
				// does not exist anymore.

				loadToCollection.Clear();
				// Elements are read at index 0, 1, 2 and so on until Exists fails, e.g. entries 0
				// to 2 load three elements and stop at 3.
				int loadCount = 0;
				ConfigKey loadKey = new ConfigKey(newKey);
				loadKey.Specialize(loadCount);
				
				while (Exists(dicLoad, loadKey))
				{
					// A saved null element leaves its null marker, which Exists counts, so it loads
					// as null and the later elements follow.
					loadToCollection.Add((_ReturnType) Load(dicLoad, loadKey, loadHelpData));

					++loadCount;
					// A fresh key is built for each index because Specialize changes the key it is
					// called on.
					loadKey = new ConfigKey(newKey);
					loadKey.Specialize(loadCount);
				}
			}
		}


		public static void SaveCollection<_InputType>(
			ICollection<_InputType> saveCollection,
			IArchive dicSave,
			ConfigKey rootKey,
			ISaveContext saveHelpData)
			where _InputType : IFilterSource
		{
			// A null collection throws here, whereas SaveDictionary writes a null marker instead.
			if (saveCollection == null)
				throw new Exception("A collection to be saved must not be null.");

			ConfigKey newKey = rootKey.ToCollectionKey();
			// Collection identity is tracked separately from object Metadata; a collection seen
			// again at another key becomes a label.
			if (saveHelpData.ContainsCollection(saveCollection))
			{
				if (newKey != saveHelpData.GetCollectionRootKey(saveCollection))
				{
					dicSave.WriteLabel(newKey, saveHelpData.GetCollectionRootKey(saveCollection).ToText());
					return;
				}
			}
			else
			{
				if (saveHelpData.ContainsCollectionRootKey(newKey))
					throw new Exception("Another object has already been saved under the key \"" + rootKey.ToText() + "\".");

				saveHelpData.AddCollection(new KeyValuePair<object, ConfigKey>(saveCollection, newKey));
				// The element count is written at the collection key, although LoadCollection
				// works out the length by probing indices.
				dicSave.PutValue(newKey, saveCollection.Count);

				int saveCount = 0;
				foreach (_InputType lslt in saveCollection)
				{
					// Element i is saved under the collection key specialized with i, the same
					// layout LoadCollection reads.
					ConfigKey saveKey = new ConfigKey(newKey);
					saveKey.Specialize(saveCount);
					Save(lslt, dicSave, saveKey, saveHelpData);
					++saveCount;
				}
			}
		}

		#endregion


		#region load / save of Dictionary<string, T>

		/// <summary>
		/// The null marker is checked on rootKey itself, because SaveDictionary writes a null
		/// dictionary there and not at the derived key.
		/// </summary>
		public static bool IsPresentInPath(IArchive dicLoad, ConfigKey rootKey)
		{
			ConfigKey newKey = rootKey.ToDictionaryKey();
			if (dicLoad.Contains(newKey))
				return true;
			else
			{
				if (dicLoad.IsEmptyEntry(newKey))
					return true;
				else
					return dicLoad.IsNullEntry(rootKey);
			}
		}


		// load dictionary of loadable objects
		public static Dictionary<string, _ReturnType> LoadDictionary<_ReturnType>(
			IArchive dicLoad,
			ConfigKey rootKey,
			ILoadContext loadHelpData)
			where _ReturnType : IFilterSink
		{
			if (!IsPresentInPath(dicLoad, rootKey))
				throw new Exception("The dictionary to load from does not contain an entry with the key \"" + rootKey.ToText() + "\".");

			// A dictionary saved as null loads as null.
			if (dicLoad.IsNullEntry(rootKey))
				return null;

			ConfigKey newKey = rootKey.ToDictionaryKey();
			// A dictionary already loaded from this key is returned again, keeping shared
			// references to one instance.
			if (loadHelpData.Dictionaries.ContainsKey(newKey))
				return (Dictionary<string, _ReturnType>) loadHelpData.Dictionaries[newKey];

			if (dicLoad.IsEmptyEntry(newKey))
			{
				// A reference is followed to its target key, and the cache is checked again under
				// that key before loading anything.
				newKey = dicLoad.ResolveKey(newKey);
				if (loadHelpData.Dictionaries.ContainsKey(newKey))
					return (Dictionary<string, _ReturnType>) loadHelpData.Dictionaries[newKey];
			}

			Dictionary<string, _ReturnType> td = new Dictionary<string, _ReturnType>();
			// The new dictionary is cached before its entries are loaded, so values that refer
			// back to it get this same instance.
			loadHelpData.Dictionaries.Add(newKey, td);

			int iterationCount;
			// A missing count reads as 0, giving an empty dictionary.
			dicLoad.GetValue(newKey, out iterationCount, 0);
			
			for (int i = 0; i < iterationCount; ++i)
			{
				// Entry i uses newKey with i appended, and the K and V suffixes separate the
				// stored key from the value.
				ConfigKey entryKey = newKey.Append(i);
				ConfigKey keyKey = entryKey + KeySuffix, valueKey = entryKey + ValueSuffix;
				// Entries whose value is missing are skipped, while a null value is kept; a
				// duplicate or missing stored key would make Add throw, since a missing key reads
				// as "".
				if (Exists(dicLoad, valueKey))
				{
					string key;
					dicLoad.GetValue(keyKey, out key, "");
					td.Add(key, (_ReturnType) Load(dicLoad, valueKey, loadHelpData));
				}
			}

			return td;
		}

		public static void SaveDictionary<_InputType>(
			Dictionary<string, _InputType> saveDictionary,
			IArchive dicSave,
			ConfigKey rootKey,
			ISaveContext saveHelpData)
			where _InputType : IFilterSource
		{
			// A null dictionary is written as a null marker at rootKey, which IsPresentInPath and
			// LoadDictionary check for.
			if (saveDictionary == null)
			{
				dicSave.WriteNull(rootKey);
				return;
			}

			ConfigKey newKey = rootKey.ToDictionaryKey();
			// Dictionaries share the collection registry with SaveCollection, so the same instance
			// reached twice becomes a label.
			if (saveHelpData.ContainsCollection(saveDictionary))
			{
				if (newKey != saveHelpData.GetCollectionRootKey(saveDictionary))
				{
					dicSave.WriteLabel(newKey, saveHelpData.GetCollectionRootKey(saveDictionary).ToText());
					return;
				}
			}
			else
			{
				if (saveHelpData.ContainsCollectionRootKey(newKey))
					throw new Exception("Another object has already been saved under the key \"" + rootKey.ToText() + "\".");

				saveHelpData.AddCollection(new KeyValuePair<object, ConfigKey>(saveDictionary, newKey));
				// The count written here is the iteration count LoadDictionary reads back.
				dicSave.PutValue(newKey, saveDictionary.Count);

				int saveCount = 0;
				foreach (KeyValuePair<string, _InputType> kvp in saveDictionary)
				{
					// Entry indices follow enumeration order, and each key string is stored beside
					// its value object.
					ConfigKey entryKey = newKey.Append(saveCount);
					ConfigKey keyKey = entryKey + KeySuffix, valueKey = entryKey + ValueSuffix;
					dicSave.PutValue(keyKey, kvp.Key);
					Save(kvp.Value, dicSave, valueKey, saveHelpData);
					++saveCount;
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// A struct representing a Pair of two integer values that is designed to represent the version (major and minor version) of a loadable object.
	/// It is essentially a Pair of two integers.
	/// </summary>
	public struct Version
	{
		#region private members

		/// <summary>
		/// Both parts are fixed at construction; a default instance holds 0.0.
		/// </summary>
		readonly int _major, _minor;
		
		#endregion

		#region construction

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="major"></param>
		/// <param name="minor"></param>
		public Version(int major, int minor)
		{
			_major = major;
			_minor = minor;
		}

		#endregion

		#region public interface

		/// <summary>
		/// Gets the major version represented by this instance.
		/// </summary>
		public int MajorVersion { get { return _major; } }

		/// <summary>
		/// Gets the minor version represented by this instance.
		/// </summary>
		public int MinorVersion { get { return _minor; } }

		#endregion
	}

	/// <summary>
	/// Represents one key segment both as its style plus text or number and as its encoded token.
	/// </summary>
	class KeyPart
	{
		#region statics

		/// <summary>
		/// In plain text each '#' is doubled, and a single '#' starts a control sequence whose next
		/// letter gives the style.
		/// </summary>
		private const string _qChar = "#";

		internal const char ControlChar = '#';
		private const string _qUnspecial = "##";
		private const char _ctl_r = 'R';
		private const string _ctl_r_ = "#R";
		private const char _ctl_int = 'I';
		private const string _ctl_int_ = "#I";
		private const char _ctl_sus = 'D';
		private const string _ctl_sus_ = "#D";
		private const char _ctl_ext = 'E';
		private const string _ctl_ext_ = "#E";
		internal const char KeyCode = 'K';
		internal const string KeyToken = "#K";

		#endregion

		#region members

		private readonly string _token;
		private readonly int _ctlNumberOrIndex;
		private readonly string _ctlString;
		private readonly Style _qType;

		#endregion

		#region construction
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type"></param>
		/// <param name="ctlString"></param>
		/// <param name="ctlNumberOrIndex"></param>
		internal KeyPart(Style type, string ctlString, int ctlNumberOrIndex)
		{
			_ctlString = ctlString;
			_qType = type;
			// Builds the token from the style: None escapes the text, Flat is "#R", Raised is
			// "#D", and Sunken or Outlined add the number, e.g. Sunken 3 gives "#I3".
			switch (type)
			{
				case Style.None:
					// Doubling '#' keeps plain text from being read as a control sequence.
					_token = ctlString.Replace(_qChar, _qUnspecial);
					_ctlNumberOrIndex = 0;
					break;
				case Style.Flat:
					_token = _ctl_r_;
					_ctlNumberOrIndex = 0;
					break;
				case Style.Sunken:
					_token = _ctl_int_ + ctlNumberOrIndex;
					_ctlNumberOrIndex = ctlNumberOrIndex;
					break;
				case Style.Raised:
					_token = _ctl_sus_;
					_ctlNumberOrIndex = 0;
					break;
				case Style.Outlined:
					_token = _ctl_ext_ + ctlNumberOrIndex;
					_ctlNumberOrIndex = ctlNumberOrIndex;
					break;
				default:
					throw new Exception("Unknown key part type.");
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="part"></param>
		internal KeyPart(string part)
		{
			// Parses an encoded token; the first character decides whether it is a control
			// sequence or plain text.
			_token = part;
			if (part[0] == _qChar[0])
			{
				switch (part[1])
				{
					case _ctl_int:
						// The number follows the two-character prefix; text that is not a number
						// makes Convert.ToInt32 throw.
						_ctlNumberOrIndex = Convert.ToInt32(part.Substring(2));
						_qType = Style.Sunken;
						break;
					case _ctl_sus:
						// For "#D" the rest of the token is kept as text, with doubled '#' turned
						// back into single ones.
						_ctlString = part.Substring(2).Replace(_qUnspecial, _qChar);
						_qType = Style.Raised;
						break;
					case _ctl_ext:
						_ctlNumberOrIndex = Convert.ToInt32(part.Substring(2));
						_qType = Style.Outlined;
						break;
					case _ctl_r:
						_qType = Style.Flat;
						break;
					default:
						// Any letter after '#' other than R, I, D or E is rejected.
						throw new Exception("Error in load/save: unknown control sequence: #" + part[1]);
				}
			}
			else
			{
				// Plain text is unescaped by turning each "##" back into "#".
				_ctlString = part.Replace(_qUnspecial, _qChar);
				_qType = Style.None;
			}
		}

		#endregion

		#region public interface

		internal Style PartType { get { return _qType; } }
		/// <summary>
		/// Holds 0 for styles that carry no number.
		/// </summary>
		internal int Index { get { return _ctlNumberOrIndex; } }
		/// <summary>
		/// When parsed, this is null for Flat, Sunken and Outlined parts.
		/// </summary>
		internal string Text { get { return _ctlString; } }
		internal string Encoded { get { return _token; } }

		#endregion
	}


}
