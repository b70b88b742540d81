/*
 * Declares the current User with plain and callback-based refresh, plus Reset.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Plugins;

namespace MelleRio.Core
{
	public interface IUserDataService
	{
		User User { get; }

		void RefreshUser();

		System.Threading.Tasks.Task RefreshUser(Action<User> onSucceeded, Action<Exception> onError);

		void Reset ();
	}
}
