// Part of the plain stand-in for the Android host (Mono.Android): Android.Accounts (AccountManager keeping accounts, passwords and user data in a JSON file in the app's data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;

namespace Android.Accounts
{
	public class Account : Java.Lang.Object
	{
		public Account(string name, string type)
		{
			if (string.IsNullOrEmpty(name))
				throw new Java.Lang.IllegalArgumentException("the name must not be empty: " + name);
			if (string.IsNullOrEmpty(type))
				throw new Java.Lang.IllegalArgumentException("the type must not be empty: " + type);
			Name = name;
			Type = type;
		}

		public string Name { get; private set; }

		public string Type { get; private set; }

		public override bool Equals(object o)
		{
			var other = o as Account;
			return other != null && other.Name == Name && other.Type == Type;
		}

		public override int GetHashCode()
		{
			return (Name + "\n" + Type).GetHashCode();
		}

		public override string ToString()
		{
			return "Account {name=" + Name + ", type=" + Type + "}";
		}
	}

	public interface IAccountManagerFuture
	{
		bool IsCancelled { get; }
		bool IsDone { get; }
		Java.Lang.Object Result { get; }
		bool Cancel(bool mayInterruptIfRunning);
	}

	public interface IAccountManagerCallback
	{
		void Run(IAccountManagerFuture future);
	}

	public class AccountManager : Java.Lang.Object
	{
		sealed class Entry
		{
			public string Name;
			public string Type;
			public string Password;
			public Dictionary<string, string> UserData = new Dictionary<string, string>();
		}

		sealed class Future : Java.Lang.Object, IAccountManagerFuture
		{
			public Future(Java.Lang.Object result)
			{
				Result = result;
			}

			public bool IsCancelled { get { return false; } }
			public bool IsDone { get { return true; } }
			public Java.Lang.Object Result { get; private set; }
			public bool Cancel(bool mayInterruptIfRunning) { return false; }
		}

		static readonly object _lock = new object();

		AccountManager()
		{
		}

		public static AccountManager Get(Context context)
		{
			return new AccountManager();
		}

		static string FilePath
		{
			get { return Path.Combine(Android.App.ActivityThread.AppDataPath, "accounts.json"); }
		}

		static List<Entry> Load()
		{
			var path = FilePath;
			return File.Exists(path) ? JsonConvert.DeserializeObject<List<Entry>>(File.ReadAllText(path)) ?? new List<Entry>() : new List<Entry>();
		}

		static void Save(List<Entry> entries)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries, Formatting.Indented));
		}

		static Entry Find(List<Entry> entries, Account account)
		{
			return account == null ? null : entries.FirstOrDefault(e => e.Name == account.Name && e.Type == account.Type);
		}

		public Account[] GetAccountsByType(string type)
		{
			lock (_lock)
				return Load().Where(e => e.Type == type).Select(e => new Account(e.Name, e.Type)).ToArray();
		}

		/// <summary>
		/// There is no caller check here: any code may add an account of any type. Android only
		/// lets code signed like the authenticator that owns the type add one.
		/// </summary>
		public bool AddAccountExplicitly(Account account, string password, Bundle userdata)
		{
			lock (_lock) {
				var entries = Load();
				if (account == null || Find(entries, account) != null)
					return false;
				var entry = new Entry { Name = account.Name, Type = account.Type, Password = password };
				if (userdata != null)
					foreach (var key in userdata.KeySet())
						entry.UserData[key] = userdata.GetString(key);
				entries.Add(entry);
				Save(entries);
				return true;
			}
		}

		public IAccountManagerFuture RemoveAccount(Account account, IAccountManagerCallback callback, Handler handler)
		{
			bool removed;
			lock (_lock) {
				var entries = Load();
				var entry = Find(entries, account);
				removed = entry != null && entries.Remove(entry);
				if (removed)
					Save(entries);
			}
			// The future is already done with its Boolean result, and Cancel does nothing.
			// Android's RemoveAccount works asynchronously; here the callback is only posted, to
			// the handler or else the main looper, after the removal.
			var future = new Future(new Java.Lang.Boolean(removed));
			if (callback != null)
				(handler ?? new Handler(Looper.MainLooper)).Post(() => callback.Run(future));
			return future;
		}

		public string GetPassword(Account account)
		{
			lock (_lock) {
				var entry = Find(Load(), account);
				return entry == null ? null : entry.Password;
			}
		}

		public string GetUserData(Account account, string key)
		{
			lock (_lock) {
				var entry = Find(Load(), account);
				string value;
				return entry != null && entry.UserData.TryGetValue(key, out value) ? value : null;
			}
		}
	}
}
