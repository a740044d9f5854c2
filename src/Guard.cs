/*
 * Null-argument checks that throw ArgumentNullException; the named variant records the given
 * parameter name, the plain one leaves it unset.
 */
namespace BrivaTia
{
	using System;
	
	public static class Guard
	{
		public static void ThrowIfNull (System.Object value)
		{
			if (value == null)
			{
				throw new System.ArgumentNullException ();
			}
		}
		
		public static void ThrowIfNullNamed (System.Object value, System.String paramName)
		{
			if (value == null)
			{
				throw new System.ArgumentNullException (paramName);
			}
		}
	}
}
