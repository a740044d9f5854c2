using System;

namespace BrivaTia
{
	/// <summary>
	/// Short label of an enumeration or one of its values.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class LabelAttribute : Attribute
	{
		public LabelAttribute(string text)
		{
		}
	}
}
