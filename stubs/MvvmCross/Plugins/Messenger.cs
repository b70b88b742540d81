// Stand-in for MvvmCross 3's Messenger plugin (Cirrious.MvvmCross.Plugins.Messenger).
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.Messenger
{
	public abstract class MvxMessage
	{
		protected MvxMessage (object sender)
		{
			Sender = sender;
		}

		public object Sender { get; private set; }
	}

	public sealed class MvxSubscriptionToken : IDisposable
	{
		readonly Action<MvxSubscriptionToken> _dispose;

		internal MvxSubscriptionToken (Type messageType, Action<MvxSubscriptionToken> dispose)
		{
			MessageType = messageType;
			_dispose = dispose;
		}

		public Type MessageType { get; private set; }

		public void Dispose ()
		{
			_dispose (this);
		}
	}

	public interface IMvxMessenger
	{
		MvxSubscriptionToken Subscribe<TMessage> (Action<TMessage> deliveryAction) where TMessage : MvxMessage;

		void Unsubscribe<TMessage> (MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;

		void Publish<TMessage> (TMessage message) where TMessage : MvxMessage;
	}

	/// <summary>Delivers each published message to the subscribers of its type (and base types), on the publishing thread.</summary>
	public class MvxMessengerHub : IMvxMessenger
	{
		readonly object _lock = new object ();
		readonly Dictionary<MvxSubscriptionToken, Action<MvxMessage>> _subscriptions = new Dictionary<MvxSubscriptionToken, Action<MvxMessage>> ();

		public MvxSubscriptionToken Subscribe<TMessage> (Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			var token = new MvxSubscriptionToken (typeof(TMessage), Remove);
			lock (_lock) {
				// The delivery action is held strongly until the token is disposed. MvvmCross
				// subscribes weakly by default, so its subscription can also end once the token is
				// garbage-collected.
				_subscriptions.Add (token, message => deliveryAction ((TMessage)message));
			}
			return token;
		}

		public void Unsubscribe<TMessage> (MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
		{
			Remove (subscriptionToken);
		}

		void Remove (MvxSubscriptionToken token)
		{
			if (token == null)
				return;
			lock (_lock) {
				_subscriptions.Remove (token);
			}
		}

		public void Publish<TMessage> (TMessage message) where TMessage : MvxMessage
		{
			if (message == null)
				throw new ArgumentNullException ("message");
			List<KeyValuePair<MvxSubscriptionToken, Action<MvxMessage>>> deliveries;
			lock (_lock) {
				// IsInstanceOfType also hands the message to subscribers of its base types, while
				// MvvmCross looks subscribers up only by the exact TMessage.
				deliveries = _subscriptions.Where (s => s.Key.MessageType.IsInstanceOfType (message)).ToList ();
			}
			foreach (var delivery in deliveries) {
				bool stillSubscribed;
				lock (_lock) {
					stillSubscribed = _subscriptions.ContainsKey (delivery.Key);
				}
				if (stillSubscribed)
					delivery.Value (message);
			}
		}
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader ();

		public void EnsureLoaded ()
		{
			if (!Mvx.CanResolve<IMvxMessenger> ())
				Mvx.RegisterSingleton<IMvxMessenger> (new MvxMessengerHub ());
		}
	}
}
