using System.Threading;

namespace PELRIMEX.Threads
{
	/// <summary>
	/// Thread class
	/// </summary>
	public static class Th
	{
		/// <summary>
		/// Waits for the specified time. Use instead of 'Thread.Sleep()' method
		/// </summary>
		public static void Wait(int ms = 100)
		{
			using ManualResetEvent holdState = new(false);
			// The event is never set, so WaitOne always runs the full ms as a timeout.
			holdState.WaitOne(ms);
		}
	}
}
