using System.Threading;
using System.Threading.Tasks;

namespace MelleRio.Core
{
	/// <summary>
	/// Extension methods for EventWaitHandle.
	/// </summary>
	public static class EventWaitHandleExtensionMethods
	{
		/// <summary>
		/// Wait for a EventWaitHandle in an asynchronous task.
		/// </summary>
		/// <param name="handle">EventWaitHandle to wait for in this task.</param>
		/// <returns>Task, which waits until <paramref name="handle"/> signals.</returns>
		public static Task<bool> WaitOneTask(this EventWaitHandle handle)
		{
			// Blocks a thread-pool thread until signaled; without a timeout the result is always
			// true, never false.
			return Task.Run(() =>
			{
				return handle.WaitOne();
			});
		}
	}
}
