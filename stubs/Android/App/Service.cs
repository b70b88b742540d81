// Part of the plain stand-in for the Android host (Mono.Android): Android.App.Service and IntentService (OnHandleIntent on a worker thread, one intent at a time).
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public enum StartCommandResult
	{
		StickyCompatibility = 0,
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2
	}

	[Register("android/app/Service")]
	public abstract class Service : ContextWrapper
	{
		protected Service() : base(null)
		{
		}

		internal int LastStartId;

		public Application Application { get; internal set; }

		public override Context ApplicationContext
		{
			get { return Application; }
		}

		public virtual void OnCreate()
		{
		}

		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public virtual void OnDestroy()
		{
		}

		public abstract IBinder OnBind(Intent intent);

		public void StopSelf(int startId)
		{
			ActivityThread.Post(() => {
				if (startId == LastStartId)
					ActivityThread.StopService(this);
			});
		}
	}

	[Register("android/app/IntentService")]
	public abstract class IntentService : Service
	{
		BlockingCollection<Tuple<Intent, int>> _queue;
		Thread _worker;

		protected IntentService()
		{
		}

		protected abstract void OnHandleIntent(Intent intent);

		public override void OnCreate()
		{
			base.OnCreate();
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if (_queue == null) {
				_queue = new BlockingCollection<Tuple<Intent, int>>();
				_worker = new Thread(Work) { IsBackground = true, Name = "IntentService[" + GetType().Name + "]" };
				_worker.Start();
			}
			ActivityThread.ServiceWorkStarted();
			_queue.Add(Tuple.Create(intent, startId));
			return StartCommandResult.NotSticky;
		}

		void Work()
		{
			foreach (var item in _queue.GetConsumingEnumerable()) {
				try {
					OnHandleIntent(item.Item1);
				} catch (Exception ex) {
					ActivityThread.OnUncaughtException(ex);
				} finally {
					ActivityThread.ServiceWorkFinished();
				}
				StopSelf(item.Item2);
			}
		}

		public override void OnDestroy()
		{
			// Intents already queued are still handed to OnHandleIntent after this, because
			// CompleteAdding lets the worker drain what remains. Android's IntentService differs:
			// its onDestroy quits the looper, and pending intents are dropped.
			if (_queue != null)
				_queue.CompleteAdding();
			base.OnDestroy();
		}

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}
	}
}
