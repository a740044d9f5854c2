using System;

namespace BrivaTia
{
	/// <summary>
	/// Short label of an enumeration or one of its values.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class LabelAttribute : Attribute
	{
		readonly string _text;

		public LabelAttribute(string text)
		{
			_text = text;
		}

		public string Text { get { return _text; } }
	}
}
