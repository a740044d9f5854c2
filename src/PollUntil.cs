/*
 * Blocks the calling thread, polling a condition until it holds or the timeout passes, then runs
 * exactly one of onSuccess or onTimeout; Pause is a plain blocking sleep.
 */
namespace BrivaTia
{
	using System;
	
	public static class PollUntil
	{
		public const int DefaultPollIntervalMs = 100;
		
		public static void WaitFor (System.Func<System.Boolean> condition, System.TimeSpan timeout, System.Action onSuccess = null, System.Action onTimeout = null, System.Action onWait = null, System.TimeSpan pollInterval = default (System.TimeSpan))
		{
			var start = System.DateTime.Now;
			if (onSuccess == null)
			{
				onSuccess = () => { };
			}
			if (onTimeout == null)
			{
				onTimeout = () => { };
			}
			if (onWait == null)
			{
				onWait = () => { };
			}
			// A zero interval counts as unset and becomes 100 ms.
			if (pollInterval == default (System.TimeSpan))
			{
				pollInterval = System.TimeSpan.FromMilliseconds (100.0);
			}
			while (!condition () && System.DateTime.Now - start < timeout)
			{
				onWait ();
				System.Threading.Thread.Sleep (pollInterval);
			}
			// Checked once more after the loop, so a condition that turned true during the last
			// sleep still succeeds; the condition therefore runs at least twice.
			if (condition ())
			{
				onSuccess ();
				return;
			}
			onTimeout ();
		}
		
		public static void Pause (System.TimeSpan duration)
		{
			System.Threading.Thread.Sleep (duration);
		}
	}
}
