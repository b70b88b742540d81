// Part of the plain stand-in for the Android host (Mono.Android): Android.OS.Looper/Handler, the main thread with its message queue and SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
	public sealed class Looper : Java.Lang.Object
	{
		static readonly object _mainLock = new object();
		static Looper _mainLooper;
		[ThreadStatic] static Looper _myLooper;

		readonly object _lock = new object();
		readonly List<Entry> _queue = new List<Entry>();
		readonly Stopwatch _clock = Stopwatch.StartNew();
		long _seq;
		int _running;
		long _processed;
		Thread _thread;

		sealed class Entry
		{
			public long When;
			public long Seq;
			public Action Action;
			public object Token;
		}

		Looper()
		{
		}

		public static Looper MainLooper
		{
			get
			{
				lock (_mainLock) {
					if (_mainLooper == null) {
						var looper = new Looper();
						var started = new ManualResetEventSlim();
						// The main looper runs on a background thread started by the first access,
						// not on the process's own first thread as on Android, and that access
						// blocks until the thread has set its SynchronizationContext.
						var thread = new Thread(() => {
							_myLooper = looper;
							SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
							started.Set();
							looper.Loop();
						});
						thread.IsBackground = true;
						thread.Name = "main";
						looper._thread = thread;
						thread.Start();
						started.Wait();
						_mainLooper = looper;
					}
					return _mainLooper;
				}
			}
		}

		public static Looper MyLooper()
		{
			return _myLooper;
		}

		internal bool IsCurrentThread
		{
			get { return System.Threading.Thread.CurrentThread == _thread; }
		}

		internal long Uptime
		{
			get { return _clock.ElapsedMilliseconds; }
		}

		internal long ProcessedCount
		{
			get { return Interlocked.Read(ref _processed); }
		}

		internal void Enqueue(Action action, long delayMillis, object token)
		{
			lock (_lock) {
				var entry = new Entry { When = Uptime + Math.Max(0, delayMillis), Seq = _seq++, Action = action, Token = token ?? action };
				var index = _queue.Count;
				while (index > 0 && _queue[index - 1].When > entry.When)
					index--;
				_queue.Insert(index, entry);
				Monitor.PulseAll(_lock);
			}
		}

		internal void Remove(object token)
		{
			lock (_lock) {
				_queue.RemoveAll(e => Equals(e.Token, token));
			}
		}

		// True when nothing is running and nothing is due now.
		internal bool IsIdle
		{
			get
			{
				lock (_lock) {
					return _running == 0 && (_queue.Count == 0 || _queue[0].When > Uptime);
				}
			}
		}

		void Loop()
		{
			while (true) {
				Entry entry;
				lock (_lock) {
					while (true) {
						if (_queue.Count > 0) {
							var wait = _queue[0].When - Uptime;
							if (wait <= 0)
								break;
							Monitor.Wait(_lock, (int)Math.Min(wait, int.MaxValue));
						} else {
							Monitor.Wait(_lock);
						}
					}
					entry = _queue[0];
					_queue.RemoveAt(0);
					_running = 1;
				}
				try {
					entry.Action();
				} catch (Exception ex) {
					// An exception from a posted action goes to ActivityThread.OnUncaughtException
					// and the loop keeps running, while on Android it leaves Looper.loop and ends
					// the thread.
					Android.App.ActivityThread.OnUncaughtException(ex);
				} finally {
					lock (_lock) {
						_running = 0;
						_processed++;
					}
				}
			}
		}
	}

	sealed class LooperSynchronizationContext : SynchronizationContext
	{
		readonly Looper _looper;

		internal LooperSynchronizationContext(Looper looper)
		{
			_looper = looper;
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			_looper.Enqueue(() => d(state), 0, null);
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (_looper.IsCurrentThread) {
				d(state);
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim()) {
				_looper.Enqueue(() => {
					try {
						d(state);
					} catch (Exception ex) {
						error = ex;
					} finally {
						done.Set();
					}
				}, 0, null);
				done.Wait();
			}
			if (error != null)
				throw new System.Reflection.TargetInvocationException(error);
		}

		public override SynchronizationContext CreateCopy()
		{
			return this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper _looper;

		public Handler()
		{
			_looper = Looper.MyLooper();
			if (_looper == null)
				throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
		}

		public Handler(Looper looper)
		{
			_looper = looper ?? throw new ArgumentNullException(nameof(looper));
		}

		public Looper Looper
		{
			get { return _looper; }
		}

		public bool Post(Action action)
		{
			_looper.Enqueue(action, 0, action);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			_looper.Enqueue(action, delayMillis, action);
			return true;
		}

		public void RemoveCallbacks(Action action)
		{
			_looper.Remove(action);
		}

	}
}
