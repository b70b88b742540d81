/*
 * Three MvvmCross messenger messages that carry nothing but their sender, one each for launch
 * finished, entering the foreground and entering the background.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace QuasaDex.Core
{
	public class ApplicationFinishedLaunchingMessage : MvxMessage
	{
		public ApplicationFinishedLaunchingMessage(object sender) : base(sender)
		{
		}
	}

	public class ApplicationWillEnterForegroundMessage : MvxMessage
	{
		public ApplicationWillEnterForegroundMessage(object sender) : base(sender)
		{
		}
	}

	public class ApplicationDidEnterBackgroundMessage : MvxMessage
	{
		public ApplicationDidEnterBackgroundMessage(object sender) : base(sender)
		{
		}
	}
}
