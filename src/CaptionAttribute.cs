using System;

namespace BrivaTia
{
	/// <summary>
	/// Display text of an enumeration or one of its values.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class CaptionAttribute : Attribute
	{
		public CaptionAttribute(string text)
		{
		}
	}
}
