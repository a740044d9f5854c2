using System;
using System.Collections.Generic;
using System.Text;

namespace BrivaTia
{
	/// <summary>
	/// A hierarchical archive key made of KeyParts. Its text form joins the encoded parts with
	/// "#K"; FromText reads that form back. Two keys are equal when their text forms are.
	/// </summary>
	public class ConfigKey
	{
		private readonly List<KeyPart> _parts = new List<KeyPart>();

		/// <summary>
		/// A key of one plain text part.
		/// </summary>
		public ConfigKey(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			_parts.Add(new KeyPart(Style.None, name, 0));
		}

		/// <summary>
		/// A copy; changing the copy leaves <paramref name="other"/> as it is.
		/// </summary>
		public ConfigKey(ConfigKey other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			_parts.AddRange(other._parts);
		}

		private ConfigKey(IEnumerable<KeyPart> parts)
		{
			_parts.AddRange(parts);
		}

		/// <summary>
		/// Reads the text written by ToText.
		/// </summary>
		public static ConfigKey FromText(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			List<KeyPart> parts = new List<KeyPart>();
			int start = 0;
			int i = 0;
			while (i < text.Length)
			{
				if (text[i] == KeyPart.ControlChar && i + 1 < text.Length)
				{
					if (text[i + 1] == KeyPart.ControlChar)
					{
						// an escaped "#" of plain text
						i += 2;
						continue;
					}
					if (text[i + 1] == KeyPart.KeyCode)
					{
						parts.Add(ParsePart(text.Substring(start, i - start)));
						i += 2;
						start = i;
						continue;
					}
				}
				++i;
			}
			parts.Add(ParsePart(text.Substring(start)));
			return new ConfigKey(parts);
		}

		private static KeyPart ParsePart(string encoded)
		{
			// KeyPart(string) takes control parts and plain text that does not start with an
			// escaped "#"; that text is unescaped here.
			if (encoded.Length == 0 || (encoded.Length >= 2 && encoded[0] == KeyPart.ControlChar && encoded[1] == KeyPart.ControlChar))
				return new KeyPart(Style.None, encoded.Replace("##", "#"), 0);
			return new KeyPart(encoded);
		}

		/// <summary>
		/// A new key with the text part <paramref name="name"/> added.
		/// </summary>
		public static ConfigKey operator +(ConfigKey key, string name)
		{
			ConfigKey result = new ConfigKey(key);
			result._parts.Add(new KeyPart(Style.None, name, 0));
			return result;
		}

		/// <summary>
		/// Adds the element index <paramref name="index"/> to this key itself.
		/// </summary>
		public void Specialize(int index)
		{
			_parts.Add(new KeyPart(Style.Sunken, null, index));
		}

		/// <summary>
		/// A new key with the entry number <paramref name="index"/> added.
		/// </summary>
		public ConfigKey Append(int index)
		{
			ConfigKey result = new ConfigKey(this);
			result._parts.Add(new KeyPart(Style.Outlined, null, index));
			return result;
		}

		/// <summary>
		/// The key under which a collection saved at this key keeps its count and elements.
		/// </summary>
		public ConfigKey ToCollectionKey()
		{
			ConfigKey result = new ConfigKey(this);
			result._parts.Add(new KeyPart(Style.Flat, null, 0));
			return result;
		}

		/// <summary>
		/// The key under which a dictionary saved at this key keeps its count and entries.
		/// </summary>
		public ConfigKey ToDictionaryKey()
		{
			ConfigKey result = new ConfigKey(this);
			result._parts.Add(new KeyPart(Style.Raised, null, 0));
			return result;
		}

		public string ToText()
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < _parts.Count; ++i)
			{
				if (i > 0)
					text.Append(KeyPart.KeyToken);
				text.Append(_parts[i].Encoded);
			}
			return text.ToString();
		}

		public override string ToString()
		{
			return ToText();
		}

		public override bool Equals(object obj)
		{
			ConfigKey other = obj as ConfigKey;
			return !ReferenceEquals(other, null) && other.ToText() == ToText();
		}

		public override int GetHashCode()
		{
			return ToText().GetHashCode();
		}

		public static bool operator ==(ConfigKey a, ConfigKey b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;
			return a.ToText() == b.ToText();
		}

		public static bool operator !=(ConfigKey a, ConfigKey b)
		{
			return !(a == b);
		}
	}
}
