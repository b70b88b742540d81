// examples/DroidHost: does the Android host's part and no more. Starts the app (MelleRio.UI.Droid) on the Android
// stand-in from its launcher activity, then reads commands from standard input, one a line, and after each prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using SiteMonitor.Server;

namespace DroidHost
{
	/// <summary>
	/// State shared by Main, Settle and the commands: the screen printer, the count of HTTP
	/// requests in flight, and the orientation last set by rotate.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Printed to standard error, with exit code 2, for any unknown argument or for --data with
		/// no value after it.
		/// </summary>
		const string Usage = "usage: DroidHost [--server] [--tablet] [--data DIR]";
		/// <summary>
		/// Shown only in the error for an unknown command.
		/// </summary>
		const string Commands = "type, tap, item, menu, button, back, drawer, push, notification, marker, drag, mapcenter, page, pinch, rotate, wait, screen, crash, quit";

		/// <summary>
		/// Created once the app has started, because it needs ActivityThread.ResourceType; FindById
		/// and menu map id names through its TryGetId.
		/// </summary>
		static ScreenPrinter _printer;
		/// <summary>
		/// The net count of requests in flight, only read and changed through Interlocked because
		/// the meter callback can run on any thread.
		/// </summary>
		static long _httpRequests;
		/// <summary>
		/// Starts as portrait; rotate flips it.
		/// </summary>
		static Android.Content.Res.Orientation _orientation = Android.Content.Res.Orientation.Portrait;

		public static int Main(string[] args)
		{
			string dataFolder = null;
			bool tablet = false, startServer = false;
			// Example: --tablet --data out gives tablet true and dataFolder "out"; flags may
			// repeat, and the last --data wins.
			for (var i = 0; i < args.Length; i++) {
				if (args[i] == "--tablet")
					tablet = true;
				else if (args[i] == "--server")
					startServer = true;
				else if (args[i] == "--data" && i + 1 < args.Length)
					dataFolder = args[++i];
				else {
					Console.Error.WriteLine(Usage);
					return 2;
				}
			}
			var root = FindRepoRoot();
			var appFolder = Path.Combine(root, "MelleRio.UI.Droid");
			// A relative --data path is resolved against the current directory; without --data the
			// data goes under run/droidhost-data in the repository root.
			dataFolder = Path.GetFullPath(dataFolder ?? Path.Combine(root, "run", "droidhost-data"));

			SiteMonitorServer server = null;
			// If the server fails to start, the run ends with exit code 1 before the app is
			// started.
			if (startServer) {
				try {
					server = SiteMonitorServer.Start(new ServerOptions { Log = null });
				} catch (Exception ex) {
					Console.Error.WriteLine("cannot start the server stand-in (ports 443 and 80, as root, none running already?): " + ex.Message);
					return 1;
				}
			}
			try {
				// HOME is the app's data folder, and Environment.SpecialFolder.Personal (where the app's crash handler writes its
				// file) its files folder, as on Android. .NET on Linux takes Personal from XDG_DOCUMENTS_DIR (else $HOME/Documents)
				// and answers "" when that folder is missing.
				var package = (string)XDocument.Load(Path.Combine(appFolder, "AndroidManifest.xml")).Root.Attribute("package");
				// The app's folder is data/<package> under the data folder, with the package name
				// read from AndroidManifest.xml.
				var appDataFolder = Path.Combine(dataFolder, "data", package);
				Directory.CreateDirectory(Path.Combine(appDataFolder, "files"));
				Environment.SetEnvironmentVariable("HOME", appDataFolder);
				Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(appDataFolder, "files"));

				// Started before the app, so requests the app sends while starting are counted
				// from their beginning.
				WatchHttpRequests();
				ActivityThread.Start(new StartOptions {
					AppAssembly = typeof(MelleRio.UI.Droid.Setup).Assembly,
					AppFolder = appFolder,
					DataFolder = dataFolder,
					IsTablet = tablet
				});
				_printer = new ScreenPrinter(ActivityThread.ResourceType);
				// The launcher activity (splash) sets the app up and hands on to the first screen.
				ActivityThread.WaitUntil(() => {
					// Done once a current activity exists and it is not the one marked
					// MainLauncher.
					var top = ActivityThread.CurrentActivity;
					return top != null && !IsLauncher(top);
				}, TimeSpan.FromSeconds(15));
				Console.Write(Settle());

				string line;
				// Runs until end of input or a quit line; blank lines are skipped without an echo,
				// and every other line is echoed with "> " before its output.
				while ((line = Console.ReadLine()) != null) {
					line = line.Trim();
					if (line.Length == 0)
						continue;
					Console.WriteLine("> " + line);
					if (line == "quit")
						break;
					string error;
					try {
						error = Run(line);
					} catch (Exception ex) {
						// Thrown by the app's own code while handling the input.
						Console.Error.WriteLine(ex);
						// The full exception goes to standard error and a one-line error to
						// standard output, and the loop goes on.
						error = "the app threw " + ex.GetType().Name + ": " + ex.Message;
					}
					// After an error the screen is not printed again.
					if (error != null) {
						Console.WriteLine("error: " + error);
						continue;
					}
					Console.Write(Settle());
				}
				// Reached only after quit or end of input.
				ActivityThread.Stop();
			} finally {
				if (server != null)
					server.Dispose();
			}
			return 0;
		}

		static string FindRepoRoot()
		{
			// Walks up from the running program's folder to the first folder that holds
			// MelleRio.sln.
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "MelleRio.sln")))
					return dir.FullName;
			throw new InvalidOperationException("MelleRio.sln not found above " + AppContext.BaseDirectory);
		}

		static bool IsLauncher(Activity activity)
		{
			// inherit is false, so only an attribute on the activity's own class counts.
			var attribute = activity.GetType().GetCustomAttribute<ActivityAttribute>(false);
			return attribute != null && attribute.MainLauncher;
		}

		// Counts the app's HTTP requests in flight (HttpWebRequest and HttpClient report them as .NET's http.client.active_requests).
		static void WatchHttpRequests()
		{
			var listener = new MeterListener();
			listener.InstrumentPublished = (instrument, l) => {
				// Every instrument other than System.Net.Http's http.client.active_requests is
				// ignored.
				if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
					l.EnableMeasurementEvents(instrument);
			};
			// Each measurement is a change in the count and is added to the running total.
			listener.SetMeasurementEventCallback<long>((instrument, delta, tags, state) => Interlocked.Add(ref _httpRequests, delta));
			listener.Start();
		}

		// Waits until the main thread is idle, no HTTP request is in flight and the printed screen stays the same for
		// ~150 ms (the stand-in's idle detection cannot see HTTP answers, which come on other threads); 3 s at most.
		static string Settle()
		{
			// Example: if an HTTP answer changes the screen 400 ms after a command, the early
			// renders differ, and the loop goes on until two renders in a row match with no
			// request in flight. Otherwise the last render is returned once the deadline passes.
			// The deadline is checked only between rounds, so one round can run past it by up to
			// about 1.15 s.
			ActivityThread.WaitForIdle(TimeSpan.FromSeconds(5));
			var screen = ActivityThread.Invoke(() => _printer.Render());
			var deadline = DateTime.UtcNow.AddSeconds(3);
			while (DateTime.UtcNow < deadline) {
				Thread.Sleep(150);
				ActivityThread.WaitForIdle(TimeSpan.FromSeconds(1));
				var next = ActivityThread.Invoke(() => _printer.Render());
				if (next == screen && Interlocked.Read(ref _httpRequests) <= 0)
					break;
				screen = next;
			}
			return screen;
		}

		#region Commands

		// Runs one command; returns null when done, else a one-line error.
		static string Run(string line)
		{
			// words is never empty here, because Main passes only trimmed, non-blank lines.
			var words = Words(line);
			var name = words[0].Text;
			switch (name) {
			case "type": {
				if (words.Count < 2)
					return "usage: type <id> <text...>";
				View view;
				var error = FindById(words[1].Text, out view);
				if (error != null)
					return error;
				// Any TextView is accepted, including EditText, which derives from it.
				var field = view as TextView;
				if (field == null)
					return "#" + words[1].Text + " is a " + view.GetType().Name + ", not a text field";
				// With only an id given, Rest returns "" and empty text is typed.
				ActivityThread.TypeText(field, Rest(line, words, 2));
				return null;
			}
			case "tap": {
				var index = 0;
				// Accepts tap <id>, tap <id> <n> with n of 0 or more, or tap "<text>"; a quoted
				// text followed by a number is refused.
				if (words.Count < 2 || words.Count > 3 || (words.Count == 3 && (words[1].Quoted || !int.TryParse(words[2].Text, out index) || index < 0)))
					return "usage: tap <id> [n] | tap \"<text>\"";
				View view;
				if (words[1].Quoted) {
					var text = words[1].Text;
					// The text must match exactly; the first match in ShownViews order wins.
					view = ActivityThread.Invoke(() => ScreenPrinter.ShownViews().OfType<TextView>().FirstOrDefault(t => t.Text == text));
					if (view == null)
						return "no view with the text \"" + text + "\" is shown" + (DialogOpen() ? " in the open dialog" : "");
				} else {
					var error = FindById(words[1].Text, out view, index);
					if (error != null)
						return error;
				}
				return Tap(view);
			}
			case "item": {
				if (words.Count != 3)
					return "usage: item <id> <position> | item <id> \"<text>\"";
				View view;
				var error = FindById(words[1].Text, out view);
				if (error != null)
					return error;
				var list = view as AdapterView;
				if (list == null)
					return "#" + words[1].Text + " is a " + view.GetType().Name + ", not a list";
				int position;
				if (words[2].Quoted) {
					var text = words[2].Text;
					position = ActivityThread.Invoke(() => {
						// Unlike tap, the text matches as a substring of any shown TextView in a
						// row, and the position is that row's index among the list's current
						// children.
						for (var i = 0; i < list.ChildCount; i++)
							if (ScreenPrinter.Descendants(list.GetChildAt(i)).OfType<TextView>().Any(t => t.IsShown && t.Text.Contains(text)))
								return i;
						return -1;
					});
					if (position < 0)
						return "no item of #" + words[1].Text + " shows \"" + text + "\"";
				} else if (!int.TryParse(words[2].Text, out position)) {
					return "usage: item <id> <position> | item <id> \"<text>\"";
				}
				// A numeric position is passed on unchanged, and ClickItem's false becomes an
				// error that gives the item count.
				if (!ActivityThread.ClickItem(list, position))
					return "#" + words[1].Text + " has no item " + position + " to pick (" + ActivityThread.Invoke(() => list.Count) + " items)";
				return null;
			}
			case "menu": {
				if (words.Count != 2)
					return "usage: menu <id> | menu home";
				int id;
				// home stands for the action bar's home button and skips the options menu check;
				// any other name must be an id the printer knows.
				if (words[1].Text == "home")
					id = Android.Resource.Id.Home;
				else if (!_printer.TryGetId(words[1].Text, out id))
					return "unknown id " + words[1].Text;
				if (DialogOpen())
					return "a dialog is open (press a button or back first)";
				var shown = id == Android.Resource.Id.Home || ActivityThread.Invoke(() => {
					var activity = ActivityThread.CurrentActivity;
					var menu = activity == null ? null : ActivityThread.GetOptionsMenu(activity);
					var item = menu == null ? null : menu.FindItem(id);
					// The item must exist in the current activity's options menu and be both
					// visible and enabled.
					return item != null && item.IsVisible && item.IsEnabled;
				});
				if (!shown)
					return "the options menu has no enabled item #" + words[1].Text;
				ActivityThread.SelectMenuItem(id);
				return null;
			}
			case "button": {
				// The button text is the rest of the line, so button Log in and button "Log in"
				// name the same button.
				var text = Rest(line, words, 1);
				var alert = ActivityThread.Invoke(() => ScreenPrinter.ShownDialogs().LastOrDefault() as AlertDialog);
				if (alert == null)
					return "no alert is shown";
				// The topmost shown dialog must also be the last entry of ActivityThread.Dialogs.
				if (alert != ActivityThread.Dialogs.LastOrDefault())
					return "the stand-in would press the buttons of another activity's dialog";
				if (!ActivityThread.Invoke(() => alert.Buttons.Any(b => b.Text == text)))
					return "the alert has no button \"" + text + "\"";
				ActivityThread.PressDialogButton(text);
				return null;
			}
			case "back":
				ActivityThread.PressBack();
				return null;
			case "drawer":
				// One Invoke does the whole check: with no dialog shown, the first shown
				// DrawerLayout of the current activity opens its start drawer.
				return ActivityThread.Invoke(() => {
					if (ScreenPrinter.ShownDialogs().Count > 0)
						return "a dialog is open (press a button or back first)";
					var activity = ActivityThread.CurrentActivity;
					var drawer = activity == null ? null : ScreenPrinter.Descendants(activity.Window.DecorView).OfType<DrawerLayout>().FirstOrDefault(d => d.IsShown);
					if (drawer == null)
						return "the screen has no drawer";
					drawer.OpenDrawer(GravityCompat.Start);
					return null;
				});
			case "push":
				if (words.Count < 2)
					return "usage: push <alarmId> <message...>";
				// Example: push 42 Door open sends alarmId "42" and message "Door open".
				ActivityThread.DeliverGcmMessage(new Dictionary<string, string> { { "alarmId", words[1].Text }, { "message", Rest(line, words, 2) } });
				return null;
			case "notification": {
				var notifications = ActivityThread.Notifications;
				// Counted from 1, and with no number the last one is opened: with three posted,
				// notification opens notifications[2] and notification 1 opens notifications[0].
				int n = notifications.Count;
				if (words.Count > 2 || (words.Count == 2 && !int.TryParse(words[1].Text, out n)))
					return "usage: notification [n]";
				if (n < 1 || n > notifications.Count)
					return notifications.Count == 0 ? "no notification is posted" : "no notification " + n + " (" + notifications.Count + " posted)";
				ActivityThread.OpenNotification(notifications[n - 1]);
				return null;
			}
			case "marker":
			case "drag": {
				if ((name == "marker" && words.Count != 2) || (name == "drag" && words.Count != 4))
					return name == "marker" ? "usage: marker \"<title>\"" : "usage: drag \"<title>\" <lat> <lng>";
				var map = ShownMap();
				if (map == null)
					return "no map is shown";
				var title = words[1].Text;
				// Only visible markers whose title matches exactly are considered, and the first
				// one is used; the site markers carry the site's name as title.
				var marker = ActivityThread.Invoke(() => map.Markers.FirstOrDefault(m => m.Visible && m.Title == title));
				if (marker == null)
					return "the map has no marker \"" + title + "\"";
				if (name == "marker") {
					map.ClickMarker(marker);
					return null;
				}
				double lat, lng;
				if (!TryParse(words[2].Text, out lat) || !TryParse(words[3].Text, out lng))
					return "usage: drag \"<title>\" <lat> <lng>";
				// A false from DragMarker means the marker is not draggable; the site markers are
				// all added as draggable.
				if (!map.DragMarker(marker, new LatLng(lat, lng)))
					return "the marker \"" + title + "\" is not draggable";
				return null;
			}
			case "mapcenter": {
				double lat, lng, zoom = 0;
				if (words.Count < 3 || words.Count > 4 || !TryParse(words[1].Text, out lat) || !TryParse(words[2].Text, out lng) || (words.Count == 4 && !TryParse(words[3].Text, out zoom)))
					return "usage: mapcenter <lat> <lng> [zoom]";
				var map = ShownMap();
				if (map == null)
					return "no map is shown";
				if (words.Count == 3)
					zoom = ActivityThread.Invoke(() => map.CameraPosition.Zoom);
				map.MoveCameraTo(lat, lng, (float)zoom);
				return null;
			}
			case "page": {
				int page;
				if (words.Count != 3 || !int.TryParse(words[2].Text, out page))
					return "usage: page <id> <n>";
				View view;
				var error = FindById(words[1].Text, out view);
				if (error != null)
					return error;
				var pager = view as ViewPager;
				if (pager == null)
					return "#" + words[1].Text + " is a " + view.GetType().Name + ", not a view pager";
				return ActivityThread.Invoke(() => {
					// The bounds check and the page change run together in one Invoke; a pager
					// with no adapter counts as having 0 pages.
					if (pager.Adapter == null || page < 0 || page >= pager.Adapter.Count)
						return "#" + words[1].Text + " has no page " + page + " (" + (pager.Adapter == null ? 0 : pager.Adapter.Count) + " pages)";
					pager.CurrentItem = page;
					return null;
				});
			}
			case "pinch": {
				double scale;
				// The scale must parse as a number above 0.
				if (words.Count != 3 || !TryParse(words[2].Text, out scale) || scale <= 0)
					return "usage: pinch <id> <scale>";
				View view;
				var error = FindById(words[1].Text, out view);
				if (error != null)
					return error;
				ActivityThread.Pinch(view, (float)scale);
				return null;
			}
			case "rotate":
				// Flips between portrait and landscape, so the first rotate gives landscape.
				_orientation = _orientation == Android.Content.Res.Orientation.Portrait ? Android.Content.Res.Orientation.Landscape : Android.Content.Res.Orientation.Portrait;
				ActivityThread.SetOrientation(_orientation);
				Console.WriteLine("orientation: " + _orientation.ToString().ToLowerInvariant());
				return null;
			case "wait": {
				int ms;
				if (words.Count != 2 || !int.TryParse(words[1].Text, out ms) || ms < 0)
					return "usage: wait <ms>";
				// Blocks the input thread; the screen is still settled and printed afterwards.
				Thread.Sleep(ms);
				return null;
			}
			case "screen":
				// Does nothing, so the main loop just settles and prints the screen.
				return null;
			case "crash":
				// Like an uncaught exception on Android's main thread: the process ends; the app's handler writes its crash file first.
				Console.WriteLine("throwing an unhandled exception on the main thread: the app's process ends");
				// The exception is thrown on the main thread, and this thread waits 10 s,
				// reporting an error only if the process is still alive.
				ActivityThread.Post(() => { throw new InvalidOperationException("DroidHost: crash command"); });
				Thread.Sleep(TimeSpan.FromSeconds(10));
				return "the app did not end";
			default:
				return "unknown command \"" + name + "\" (" + Commands + ")";
			}
		}

		// The index-th shown view (from 0) with that id name, in the window that takes input (an open dialog, else the current activity).
		static string FindById(string name, out View view, int index = 0)
		{
			int id;
			view = null;
			if (!_printer.TryGetId(name, out id))
				return "unknown id " + name;
			// Index 1 picks the second of these views.
			var views = ActivityThread.Invoke(() => ScreenPrinter.ShownViews().Where(v => v.Id == id).ToList());
			if (index < views.Count) {
				view = views[index];
				return null;
			}
			// The error tells apart an index beyond the views found, no such view at all, and no
			// such view while a dialog is open.
			if (views.Count > 0)
				return "no view #" + name + " " + index + " is shown (" + views.Count + " shown, counting from 0)";
			return DialogOpen() ? "no view #" + name + " in the open dialog (press a button or back first)" : "no view #" + name + " is shown";
		}

		static bool DialogOpen()
		{
			return ActivityThread.Invoke(() => ScreenPrinter.ShownDialogs().Count > 0);
		}

		// Taps the view; a view that takes no touches passes the tap to its nearest parent that does, or to its list item.
		static string Tap(View view)
		{
			var target = ActivityThread.Invoke(() => {
				// Example: a TextView inside a clickable layout taps the layout, while one in a
				// list row that takes no touches climbs up to the row, the list's direct child.
				for (var v = view; v != null; v = v.Parent as View)
					if (TakesTouches(v) || v.Parent is AdapterView)
						return v;
				return view;
			});
			var list = ActivityThread.Invoke(() => target.Parent as AdapterView);
			// A non-clickable list row is picked through ClickItem at its child index; a clickable
			// one is tapped like any other view.
			if (list != null && !ActivityThread.Invoke(() => target.Clickable)) {
				var position = ActivityThread.Invoke(() => list.IndexOfChild(target));
				return ActivityThread.ClickItem(list, position) ? null : "the item " + position + " cannot be picked";
			}
			return ActivityThread.Tap(target) ? null : target + " is disabled";
		}

		// Clickable, or a view class of the app's (not the stand-in's) with its own touch handling.
		static bool TakesTouches(View view)
		{
			// GetMethod finds the most derived public OnTouchEvent(MotionEvent); if the class
			// declaring it is outside View's assembly, the view counts as taking touches.
			return view.Clickable || view.GetType().GetMethod("OnTouchEvent", new[] { typeof(MotionEvent) }).DeclaringType.Assembly != typeof(View).Assembly;
		}

		static GoogleMap ShownMap()
		{
			// Null when no MapView is shown or none has its map yet.
			return ActivityThread.Invoke(() => ScreenPrinter.ShownViews().OfType<MapView>().Select(m => m.Map).FirstOrDefault(m => m != null));
		}

		static bool TryParse(string text, out double value)
		{
			// The invariant culture makes "47.5" parse the same under any locale.
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		#endregion

		#region Words

		/// <summary>
		/// Text is the word with its quotes and escapes removed, Quoted marks a quoted word, and
		/// End is the index just past the word, including its closing quote.
		/// </summary>
		sealed class Word
		{
			public string Text;
			public bool Quoted;
			public int End;
		}

		// Splits a line into words; "double quotes" keep spaces (\" and \\ escape).
		static List<Word> Words(string line)
		{
			var words = new List<Word>();
			var i = 0;
			while (true) {
				while (i < line.Length && char.IsWhiteSpace(line[i]))
					i++;
				if (i >= line.Length)
					return words;
				var word = new Word();
				var text = new System.Text.StringBuilder();
				if (line[i] == '"') {
					word.Quoted = true;
					i++;
					while (i < line.Length && line[i] != '"') {
						if (line[i] == '\\' && i + 1 < line.Length)
							i++;
						text.Append(line[i++]);
					}
					// With an unclosed quote this steps one past the end, which End is clamped to
					// line.Length for.
					i++;
				} else {
					while (i < line.Length && !char.IsWhiteSpace(line[i]))
						text.Append(line[i++]);
				}
				word.Text = text.ToString();
				word.End = Math.Min(i, line.Length);
				words.Add(word);
			}
		}

		// The rest of the line after the first count words, as typed (one pair of enclosing quotes removed).
		static string Rest(string line, List<Word> words, int count)
		{
			if (words.Count <= count)
				return "";
			// A single quoted word comes back without its quotes; more words are taken as typed.
			if (words.Count == count + 1 && words[count].Quoted)
				return words[count].Text;
			// Example: for type name hello   world, words[1] ends at 9, so the rest is "hello
			// world" with its inner spaces kept.
			return line.Substring(words[count - 1].End).Trim();
		}

		#endregion
	}
}
