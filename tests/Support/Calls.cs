// Test support: the services' callback pairs as tasks.
using System;
using System.Threading.Tasks;

namespace MelleRio.Tests
{
	public static class Calls
	{
		public static T Result<T>(Action<Action<T>, Action<Exception>> call)
		{
			// Continuations run asynchronously, so a service thread that completes the task does
			// not run the waiter's code inline.
			var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			call(value => tcs.TrySetResult(value), exception => tcs.TrySetException(exception));
			return Wait.For(tcs.Task);
		}

		public static void Done(Action<Action, Action<Exception>> call)
		{
			Result<bool>((succeeded, failed) => call(() => succeeded(true), failed));
		}

		public static Exception Failure(Action<Action, Action<Exception>> call)
		{
			try
			{
				Done(call);
			}
			catch (AggregateException exception)
			{
				// Task.Wait inside Wait.For wraps the failure in an AggregateException; its inner
				// exception is the one the service reported.
				return exception.InnerException;
			}
			throw new InvalidOperationException("The call succeeded");
		}
	}
}
