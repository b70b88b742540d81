// examples/DroidHost: the screen as plain text (activity, fragments, menu, drawer, visible views, dialogs,
// notifications), and the view look-ups the commands use. Everything here runs on the app's main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Gms.Maps;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace DroidHost
{
	/// <summary>
	/// Prints the live view hierarchy as indented text and maps resource id names to ints both
	/// ways; the constructor fills the name tables once, by reflection over Resource classes.
	/// </summary>
	public sealed class ScreenPrinter
	{
		/// <summary>
		/// Quote cuts any longer text to this many characters and appends "...", so a 250-character
		/// title prints as its first 200 characters plus the ellipsis.
		/// </summary>
		const int MaxText = 200;

		/// <summary>
		/// Name to id, used by TryGetId; every name added is kept.
		/// </summary>
		readonly Dictionary<string, int> _idsByName = new Dictionary<string, int>();
		/// <summary>
		/// Id to the first name added with that value. Framework names go in first, so an app id
		/// sharing a value with a framework id prints under the framework name.
		/// </summary>
		readonly Dictionary<int, string> _idNames = new Dictionary<int, string>();
		/// <summary>
		/// Drawable id to the first field name found with that value.
		/// </summary>
		readonly Dictionary<int, string> _drawableNames = new Dictionary<int, string>();

		// Reads the id and drawable names of the app's Resource class (and the framework's @android:id names).
		public ScreenPrinter(Type resourceType)
		{
			// Framework ids get an "android:" prefix and lower case, e.g. field Content becomes
			// "android:content".
			foreach (var field in Fields(typeof(Android.Resource.Id)))
				AddId("android:" + field.Key.ToLowerInvariant(), field.Value);
			// GetNestedType returns null when the Resource class has no Id or Drawable class, and
			// Fields turns that into an empty sequence.
			foreach (var field in Fields(resourceType.GetNestedType("Id")))
				AddId(field.Key, field.Value);
			foreach (var field in Fields(resourceType.GetNestedType("Drawable")))
				if (!_drawableNames.ContainsKey(field.Value))
					_drawableNames[field.Value] = field.Key;
		}

		/// <summary>
		/// The public static int fields of a type, as name/value pairs; a null type gives none.
		/// </summary>
		static IEnumerable<KeyValuePair<string, int>> Fields(Type type)
		{
			if (type == null)
				return Enumerable.Empty<KeyValuePair<string, int>>();
			return type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
				.Select(f => new KeyValuePair<string, int>(f.Name, (int)f.GetValue(null)));
		}

		void AddId(string name, int value)
		{
			_idsByName[name] = value;
			// Only the first name seen for a value is kept for reverse look-ups.
			if (!_idNames.ContainsKey(value))
				_idNames[value] = name;
		}

		public bool TryGetId(string name, out int id)
		{
			return _idsByName.TryGetValue(name, out id);
		}

		public string IdName(int id)
		{
			string name;
			// An id of 0 never gets a name, even if some field holds 0.
			return id != 0 && _idNames.TryGetValue(id, out name) ? name : null;
		}

		#region Finding views (main thread)

		// The dialogs on the screen: shown, and owned by the current activity (or by none), the topmost last.
		public static List<Dialog> ShownDialogs()
		{
			var activity = ActivityThread.CurrentActivity;
			// A dialog with no owner activity counts for whichever activity is current.
			// ActivityThread.Dialogs keeps showing order, so the last entry is the newest.
			return ActivityThread.Dialogs.Where(d => d.IsShowing && (d.OwnerActivity == null || d.OwnerActivity == activity)).ToList();
		}

		// The window that takes input: the topmost dialog (dialogs are modal), else the current activity.
		public static View InputWindow()
		{
			var dialog = ShownDialogs().LastOrDefault();
			if (dialog != null)
				return dialog.Window.DecorView;
			var activity = ActivityThread.CurrentActivity;
			return activity == null ? null : activity.Window.DecorView;
		}

		/// <summary>
		/// Depth-first: the view itself, then each child's subtree in child order.
		/// </summary>
		public static IEnumerable<View> Descendants(View view)
		{
			yield return view;
			var group = view as ViewGroup;
			if (group == null)
				yield break;
			for (var i = 0; i < group.ChildCount; i++)
				foreach (var child in Descendants(group.GetChildAt(i)))
					yield return child;
		}

		public static IEnumerable<View> ShownViews()
		{
			var window = InputWindow();
			// Only views whose IsShown holds are kept, from the input window's decor view down.
			return window == null ? Enumerable.Empty<View>() : Descendants(window).Where(v => v.IsShown);
		}

		#endregion

		#region The screen (main thread)

		/// <summary>
		/// Builds the report in a fixed order: the top activity's header with its action bar, the
		/// back stack, fragments, menu, drawers and view tree, then each shown dialog, then each
		/// notification. Each ActivityThread property read here runs on the main thread through
		/// Invoke.
		/// </summary>
		public string Render()
		{
			var sb = new StringBuilder();
			var activities = ActivityThread.Activities;
			// The last activity is the top one; an empty list gives the no-activity line, but
			// dialogs and notifications still follow.
			var activity = activities.LastOrDefault();
			if (activity == null) {
				sb.AppendLine("(no activity: the app is not in the foreground)");
			} else {
				var bar = activity.ActionBar;
				sb.Append("ACTIVITY ").Append(activity.GetType().Name);
				// A hidden action bar prints no title, subtitle or up marker.
				if (!bar.IsShowing)
					sb.Append(" (no action bar)");
				else {
					sb.Append(' ').Append(Quote(bar.Title));
					if (!string.IsNullOrEmpty(bar.Subtitle))
						sb.Append(" / ").Append(Quote(bar.Subtitle));
					if (bar.DisplayHomeAsUpEnabled)
						sb.Append(" [up]");
				}
				sb.AppendLine();
				// Bottom of the stack first, e.g. "stack: MainActivity > DetailActivity".
				sb.Append("stack: ").AppendLine(string.Join(" > ", activities.Select(a => a.GetType().Name)));
				AppendFragments(sb, activity);
				AppendMenu(sb, activity);
				// Only shown drawer layouts get a line. Their open drawers are printed here
				// because AppendView skips drawer children in the main tree.
				var drawers = Descendants(activity.Window.DecorView).OfType<DrawerLayout>().Where(d => d.IsShown).ToList();
				foreach (var drawerLayout in drawers) {
					var open = Children(drawerLayout).Where(c => drawerLayout.IsDrawerView(c) && drawerLayout.IsDrawerOpen(c)).ToList();
					sb.Append("drawer").Append(IdLabel(drawerLayout)).AppendLine(open.Count > 0 ? ": open" : ": closed");
					foreach (var drawer in open)
						AppendView(sb, drawer, 1);
				}
				sb.AppendLine("views:");
				AppendView(sb, activity.Window.DecorView, 1);
			}
			foreach (var dialog in ShownDialogs()) {
				// An AlertDialog prints its title, message and button texts on one line; any other
				// dialog prints only its title. Both then print their view tree.
				var alert = dialog as AlertDialog;
				if (alert != null) {
					sb.Append("ALERT ");
					if (!string.IsNullOrEmpty(alert.Title))
						sb.Append(Quote(alert.Title)).Append(": ");
					sb.Append(Quote(alert.Message));
					foreach (var button in alert.Buttons)
						sb.Append(" [").Append(button.Text).Append(']');
					sb.AppendLine();
				} else {
					sb.Append("DIALOG ").AppendLine(Quote(dialog.Title));
				}
				AppendView(sb, dialog.Window.DecorView, 1);
			}
			var notifications = ActivityThread.Notifications;
			// Notifications are numbered from 1, in the order ActivityThread lists them.
			for (var i = 0; i < notifications.Count; i++)
				sb.Append("NOTIFICATION [").Append(i + 1).Append("] ").Append(Quote(notifications[i].ContentTitle)).Append(": ").AppendLine(Quote(notifications[i].ContentText));
			return sb.ToString();
		}

		/// <summary>
		/// Lists only support-library fragments of a FragmentActivity. Null slots and fragments not
		/// added are dropped, and nothing prints when none remain.
		/// </summary>
		static void AppendFragments(StringBuilder sb, Activity activity)
		{
			var fragmentActivity = activity as FragmentActivity;
			if (fragmentActivity == null)
				return;
			var fragments = fragmentActivity.SupportFragmentManager.Fragments.Where(f => f != null && f.IsAdded).ToList();
			if (fragments.Count == 0)
				return;
			sb.Append("fragments: ").AppendLine(string.Join(", ", fragments.Select(f =>
				f.GetType().Name + (f.Tag == null ? "" : " " + Quote(f.Tag)) + (f.IsHidden ? " hidden" : " shown"))));
		}

		void AppendMenu(StringBuilder sb, Activity activity)
		{
			// The menu as the activity last built it; null means none, and nothing prints.
			var menu = ActivityThread.GetOptionsMenu(activity);
			if (menu == null)
				return;
			var items = new List<string>();
			for (var i = 0; i < menu.Size(); i++) {
				var item = menu.GetItem(i);
				if (!item.IsVisible)
					continue;
				// e.g. #action_search "Search" disabled: the id name when known, then the quoted
				// title and its states.
				var text = (IdName(item.ItemId) == null ? "" : "#" + IdName(item.ItemId) + " ") + Quote(item.Title);
				if (!item.IsEnabled)
					text += " disabled";
				if (item.IsCheckable)
					text += item.IsChecked ? " checked" : " unchecked";
				if (item.ActionView != null) {
					// The visible, non-empty texts inside an item's action view are appended in
					// brackets.
					var texts = Descendants(item.ActionView).OfType<TextView>().Where(t => t.Visibility == ViewStates.Visible && t.Text.Length > 0).Select(t => t.Text).ToList();
					if (texts.Count > 0)
						text += " (" + string.Join(" ", texts) + ")";
				}
				items.Add(text);
			}
			if (items.Count > 0)
				sb.Append("menu: ").AppendLine(string.Join(", ", items));
		}

		static IEnumerable<View> Children(ViewGroup group)
		{
			for (var i = 0; i < group.ChildCount; i++)
				yield return group.GetChildAt(i);
		}

		// One line per view that carries information; plain containers only pass their children on, at the same depth.
		void AppendView(StringBuilder sb, View view, int depth)
		{
			// Views that are not Visible are left out, and so is their whole subtree.
			if (view == null || view.Visibility != ViewStates.Visible)
				return;
			var line = Describe(view);
			// When Describe gives null, the view prints no line and its children keep its depth. A
			// LinearLayout holding a TextView therefore prints the TextView at the container's
			// indent.
			var childDepth = depth;
			if (line != null) {
				sb.Append(' ', depth * 2).AppendLine(line);
				childDepth = depth + 1;
			}
			var map = view as MapView;
			// A map prints its markers as child lines and stops there, so its own inner views are
			// never walked.
			if (map != null) {
				if (map.Map != null)
					foreach (var marker in map.Map.Markers)
						sb.Append(' ', childDepth * 2).Append("marker ").Append(Quote(marker.Title)).Append(' ').Append(Quote(marker.Snippet)).Append(' ')
							.Append(LatLng(marker.Position)).Append(marker.Draggable ? " draggable" : "").AppendLine(marker.Visible ? "" : " hidden");
				return;
			}
			// A web view's inner views are skipped; Describe has already given its content.
			if (view is WebView)
				return;
			var pager = view as ViewPager;
			if (pager != null) {
				// Only the pager's current page view is walked.
				AppendView(sb, pager.CurrentPageView, childDepth);
				return;
			}
			var list = view as AdapterView;
			if (list != null) {
				// Each child row prints as [i], counted over child views, with the row's content
				// one level deeper.
				for (var i = 0; i < list.ChildCount; i++) {
					sb.Append(' ', childDepth * 2).Append('[').Append(i).AppendLine("]");
					AppendView(sb, list.GetChildAt(i), childDepth + 1);
				}
				return;
			}
			var group = view as ViewGroup;
			if (group == null)
				return;
			// Drawer panels are printed by Render's drawer section, so they are skipped here.
			var drawerLayout = view as DrawerLayout;
			foreach (var child in Children(group))
				if (drawerLayout == null || !drawerLayout.IsDrawerView(child))
					AppendView(sb, child, childDepth);
		}

		/// <summary>
		/// Collects what each known view type shows (text, image, video, web, map, pager, list)
		/// into parts. Returns "Type #id parts", or null when the view is not worth a line.
		/// </summary>
		string Describe(View view)
		{
			var parts = new List<string>();
			var text = view as TextView;
			if (text != null) {
				if (text.Text.Length > 0)
					parts.Add(text.IsPassword ? Quote(new string('*', text.Text.Length)) : Quote(text.Text));
				else if (!string.IsNullOrEmpty(text.Hint))
					parts.Add("hint " + Quote(text.Hint));
				var compound = view as CompoundButton;
				if (compound != null)
					parts.Add(compound.Checked ? "on" : "off");
			}
			var image = view as ImageView;
			if (image != null) {
				// A loaded bitmap prints its file name, or "(bitmap)" when it has no path.
				// Otherwise a resource drawable prints its name, or its id in hex when the name is
				// unknown.
				var bitmap = image.Drawable as BitmapDrawable;
				if (bitmap != null && bitmap.Bitmap != null)
					parts.Add("image " + (bitmap.Bitmap.Path == null ? "(bitmap)" : System.IO.Path.GetFileName(bitmap.Bitmap.Path)));
				else if (image.Drawable != null && image.Drawable.ResourceId != 0)
					parts.Add("image @drawable/" + (_drawableNames.ContainsKey(image.Drawable.ResourceId) ? _drawableNames[image.Drawable.ResourceId] : image.Drawable.ResourceId.ToString("x")));
				var mvxImage = view as Cirrious.MvvmCross.Binding.Droid.Views.MvxImageView;
				// An MvvmCross image view with a URL but no bitmap yet is reported as not loaded.
				if (mvxImage != null && !string.IsNullOrEmpty(mvxImage.ImageUrl) && (bitmap == null || bitmap.Bitmap == null))
					parts.Add("url " + Quote(mvxImage.ImageUrl) + " (not loaded)");
			}
			var video = view as VideoView;
			if (video != null)
				parts.Add("video " + (video.VideoUri == null ? "none" : Quote(video.VideoUri.ToString())) + (video.IsPlaying ? " playing" : " stopped"));
			var web = view as WebView;
			if (web != null)
				parts.Add(web.Data != null ? "html " + Quote(HtmlText(web.Data)) : "url " + Quote(web.Url));
			var map = view as MapView;
			if (map != null)
				parts.Add(map.Map == null ? "(no map)" : "camera " + LatLng(map.Map.CameraPosition.Target) + " zoom " + map.Map.CameraPosition.Zoom.ToString("0.##", CultureInfo.InvariantCulture));
			var pager = view as ViewPager;
			if (pager != null)
				parts.Add(pager.Adapter == null ? "no pages" : "page " + pager.CurrentItem + " of " + pager.Adapter.Count);
			var list = view as AdapterView;
			if (list != null)
				parts.Add(list.Count + (list.Count == 1 ? " item" : " items"));
			// Video, web, map, pager and list views always get a line, even with no id and no
			// parts.
			var special = video != null || web != null || map != null || pager != null || list != null;
			var idName = IdName(view.Id);
			// A plain container is only worth a line when it is a tap target of its own.
			if (view is ViewGroup && !special && !(idName != null && view.Clickable))
				return null;
			// A leaf view with no text, image or id name is not printed.
			if (parts.Count == 0 && idName == null && !special)
				return null;
			if (!view.Enabled)
				parts.Add("disabled");
			// e.g. TextView #title "Hello" disabled.
			return view.GetType().Name + IdLabel(view) + (parts.Count == 0 ? "" : " " + string.Join(" ", parts));
		}

		string IdLabel(View view)
		{
			var name = IdName(view.Id);
			return name == null ? "" : " #" + name;
		}

		static string LatLng(Android.Gms.Maps.Model.LatLng position)
		{
			// Five decimals, invariant culture, e.g. "1.00000,-2.50000"; a null position prints
			// "?".
			return position == null ? "?" : position.Latitude.ToString("0.00000", CultureInfo.InvariantCulture) + "," + position.Longitude.ToString("0.00000", CultureInfo.InvariantCulture);
		}

		static string HtmlText(string html)
		{
			// First drops script and style blocks with their content (the backreference needs the
			// matching closing tag). Then every other tag becomes a space, entities are decoded
			// and whitespace runs collapse, so "<p>a&amp;b</p>" gives "a&b".
			var text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", " ");
			return Regex.Replace(WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
		}

		static string Quote(string text)
		{
			// Null prints as "". Cutting happens before escaping, so an escaped result can exceed
			// MaxText plus the ellipsis. Backslashes and quotes are escaped, carriage returns
			// dropped, and newlines written as \n.
			if (text == null)
				return "\"\"";
			if (text.Length > MaxText)
				text = text.Substring(0, MaxText) + "...";
			return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
		}

		#endregion
	}
}
