// Part of the plain stand-in for the Android host (Mono.Android): Android.Content.Res.Resources (values, ids, dimensions through the app's Resource class) and Configuration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		readonly ResourceTable _table;
		Configuration _configuration;
		DisplayMetrics _metrics;

		internal Resources(ResourceTable table, Configuration configuration, DisplayMetrics metrics)
		{
			_table = table;
			_configuration = configuration;
			_metrics = metrics;
		}

		internal ResourceTable Table { get { return _table; } }

		public Configuration Configuration
		{
			get { return new Configuration(_configuration); }
		}

		public DisplayMetrics DisplayMetrics
		{
			get { return _metrics; }
		}

		internal void UpdateConfiguration(Configuration configuration, DisplayMetrics metrics)
		{
			_configuration = configuration;
			_metrics = metrics;
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}

		#region Lookup

		ResourceTable.ValueEntry Entry(int id, string expectedType)
		{
			string type = expectedType, name;
			if (!(expectedType != null && _table.TryGetName(id, expectedType, out name)) && !_table.TryGetName(id, out type, out name))
				throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
			var entry = _table.GetValue(expectedType ?? type, name, _configuration);
			if (entry == null)
				throw new NotFoundException(string.Format("Resource {0}/{1} (#0x{2:x}) has no value in Resources/values*/", type, name, id));
			return entry;
		}

		ResourceTable.ValueEntry EntryByName(string type, string name)
		{
			var entry = _table.GetValue(type, name, _configuration);
			if (entry == null)
				throw new NotFoundException(string.Format("Resource @{0}/{1} has no value in Resources/values*/", type, name));
			return entry;
		}

		// Follows "@type/name" references inside values to the final raw text.
		string Deref(string raw, string type)
		{
			for (var depth = 0; depth < 10; depth++) {
				string refType, refName;
				bool isAndroid;
				if (!ResourceTable.TryParseReference(raw, out refType, out refName, out isAndroid) || isAndroid)
					return raw;
				// A reference into the android package ends the walk and comes back as text,
				// unlike Android, which resolves framework values too. A chain longer than ten
				// references also ends as text.
				raw = EntryByName(refType, refName).Raw;
			}
			return raw;
		}

		#endregion

		#region Typed values

		public string GetString(int id)
		{
			return Deref(Entry(id, "string").Raw, "string");
		}

		public string GetString(int id, params object[] formatArgs)
		{
			return JavaFormat(GetString(id), formatArgs);
		}

		public string GetText(int id)
		{
			return GetString(id);
		}

		public Color GetColor(int id)
		{
			return ResolveColor(Entry(id, "color").Raw);
		}

		public bool GetBoolean(int id)
		{
			return ResolveBoolean(Entry(id, "bool").Raw);
		}

		public int GetInteger(int id)
		{
			return ResourceTable.ParseInt(Deref(Entry(id, "integer").Raw, "integer"));
		}

		public float GetDimension(int id)
		{
			return ResolveDimension(Entry(id, "dimen").Raw);
		}

		public int GetDimensionPixelSize(int id)
		{
			// Here a negative value rounds toward zero and a small negative gives 0, whereas
			// Android rounds away from zero and gives -1.
			var value = GetDimension(id);
			var size = (int)(value + 0.5f);
			if (size == 0 && value > 0)
				size = 1;
			return size;
		}

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			if (string.IsNullOrEmpty(name))
				return 0;
			// Both the package prefix and defPackage are ignored, so an android name is looked up
			// in the app's own Resource class, unlike Android.
			var colon = name.IndexOf(':');
			if (colon >= 0)
				name = name.Substring(colon + 1);
			var slash = name.IndexOf('/');
			if (slash >= 0) {
				defType = name.Substring(0, slash);
				name = name.Substring(slash + 1);
			}
			if (defType == null)
				return 0;
			return _table.GetId(defType, name);
		}

		public string GetResourceEntryName(int resid)
		{
			string type, name;
			if (!_table.TryGetName(resid, out type, out name))
				throw new NotFoundException("Unable to find resource ID #0x" + resid.ToString("x"));
			return name;
		}

		#endregion

		#region Raw value resolution (attributes and values)

		internal string ResolveString(string raw)
		{
			if (raw == null)
				return null;
			string type, name;
			bool isAndroid;
			if (ResourceTable.TryParseReference(raw, out type, out name, out isAndroid) && !isAndroid)
				return Deref(EntryByName(type, name).Raw, type);
			if (raw.StartsWith("\\@", StringComparison.Ordinal) || raw.StartsWith("\\?", StringComparison.Ordinal))
				return raw.Substring(1);
			return raw;
		}

		internal bool ResolveBoolean(string raw)
		{
			return string.Equals(Deref(raw.Trim(), "bool"), "true", StringComparison.OrdinalIgnoreCase);
		}

		internal Color ResolveColor(string raw)
		{
			string type, name;
			bool isAndroid;
			raw = raw.Trim();
			if (ResourceTable.TryParseReference(raw, out type, out name, out isAndroid)) {
				if (isAndroid)
					return AndroidColor(name);
				return ResolveColor(EntryByName(type, name).Raw);
			}
			return new Color(Color.ParseColor(raw).ToArgb());
		}

		static Color AndroidColor(string name)
		{
			switch (name) {
			case "white": return Color.White;
			case "black": return Color.Black;
			case "transparent": return Color.Transparent;
			case "darker_gray": return new Color(unchecked((int)0xffaaaaaa));
			case "holo_blue_light": return new Color(unchecked((int)0xff33b5e5));
			case "holo_blue_dark": return new Color(unchecked((int)0xff0099cc));
			case "holo_red_light": return new Color(unchecked((int)0xffff4444));
			case "holo_green_light": return new Color(unchecked((int)0xff99cc00));
			// An unknown framework color name gives black in this stub, while Android resolves
			// every public framework color.
			default: return Color.Black;
			}
		}

		// Pixels of "12dp", "14sp", "3px", "@dimen/x", "?attr/actionBarSize".
		internal float ResolveDimension(string raw)
		{
			raw = raw.Trim();
			// Only actionBarSize is known here, as 56dp. Any other theme attribute gives 0 instead
			// of being resolved through the theme as Android does.
			if (raw.StartsWith("?", StringComparison.Ordinal))
				return raw.Contains("actionBarSize") ? 56 * _metrics.Density : 0;
			raw = Deref(raw, "dimen");
			var m = Regex.Match(raw, "^(-?[0-9]*\\.?[0-9]+)\\s*(dp|dip|sp|px|pt|mm|in)?$");
			if (!m.Success)
				throw new NotFoundException("Not a dimension: " + raw);
			var value = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			ComplexUnitType unit;
			switch (m.Groups[2].Value) {
			case "dp": case "dip": unit = ComplexUnitType.Dip; break;
			case "sp": unit = ComplexUnitType.Sp; break;
			case "pt": unit = ComplexUnitType.Pt; break;
			case "mm": unit = ComplexUnitType.Mm; break;
			case "in": unit = ComplexUnitType.In; break;
			default: unit = ComplexUnitType.Px; break;
			}
			return TypedValue.ApplyDimension(unit, value, _metrics);
		}

		internal int ResolveInt(string raw, string attrName)
		{
			raw = Deref(raw.Trim(), "integer");
			int result;
			if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			if (raw.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return ResourceTable.ParseInt(raw);
			var enumValue = attrName == null ? null : _table.GetAttrEnumValue(attrName, raw);
			if (enumValue.HasValue)
				return enumValue.Value;
			throw new NotFoundException(string.Format("Not an integer: {0}", raw));
		}

		// Resource id of "@type/name" ("@+id/x" too); 0 for a literal. Unknown names throw.
		internal int ResolveResourceId(string raw)
		{
			string type, name;
			bool isAndroid;
			if (!ResourceTable.TryParseReference(raw.Trim(), out type, out name, out isAndroid))
				return 0;
			if (isAndroid) {
				var id = Android.Resource.Lookup(type, name);
				if (id == 0)
					throw new NotFoundException(string.Format("Unknown Android resource @android:{0}/{1}", type, name));
				return id;
			}
			var value = _table.GetId(type, name);
			if (value == 0)
				throw new NotFoundException(string.Format("No field {0}.{1} in the app's Resource class for @{2}/{3}", ClassName(type), name.Replace('.', '_'), type, name));
			return value;
		}

		static string ClassName(string type)
		{
			switch (type) {
			case "string": return "Resource.String";
			case "bool": return "Resource.Boolean";
			case "dimen": return "Resource.Dimension";
			case "attr": return "Resource.Attribute";
			default: return "Resource." + char.ToUpperInvariant(type[0]) + type.Substring(1);
			}
		}

		#endregion

		// Java's String.format subset: %s %d %f %x %c %b %% %n with index, flags, width, precision.
		internal static string JavaFormat(string format, object[] args)
		{
			// With no arguments the format comes back unchanged, so %% stays doubled, whereas
			// Java's String.format still turns it into a single percent sign.
			if (args == null || args.Length == 0 || format == null)
				return format;
			var next = 0;
			return Regex.Replace(format, "%(\\d+\\$)?([-#+ 0,(]*)(\\d+)?(\\.\\d+)?([sSdfeExXcbBn%])", m => {
				var conv = m.Groups[5].Value;
				if (conv == "%")
					return "%";
				if (conv == "n")
					return "\n";
				var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : next++;
				var arg = index < args.Length ? args[index] : null;
				var flags = m.Groups[2].Value;
				var precision = m.Groups[4].Success ? int.Parse(m.Groups[4].Value.Substring(1)) : -1;
				string text;
				switch (conv) {
				case "d": text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(flags.Contains(",") ? "N0" : "D", CultureInfo.InvariantCulture); break;
				case "f": text = Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("F" + (precision < 0 ? 6 : precision), CultureInfo.InvariantCulture); break;
				case "e": case "E": text = Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString(conv + (precision < 0 ? 6 : precision), CultureInfo.InvariantCulture); break;
				// A negative int is widened to long, so %x prints 16 hex digits here, where Java
				// prints 8 for an Integer.
				case "x": case "X": text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(conv, CultureInfo.InvariantCulture); break;
				case "b": case "B": text = arg == null ? "false" : arg is bool ? ((bool)arg ? "true" : "false") : "true"; break;
				// %c of a number prints its digits here, while Java prints the character with that
				// code point.
				case "c": text = Convert.ToString(arg, CultureInfo.InvariantCulture); break;
				default:
					text = arg == null ? "null" : arg is bool ? ((bool)arg ? "true" : "false") : Convert.ToString(arg, CultureInfo.InvariantCulture);
					if (precision >= 0 && text.Length > precision)
						text = text.Substring(0, precision);
					if (conv == "S")
						text = text.ToUpperInvariant();
					break;
				}
				if (flags.Contains("+") && (conv == "d" || conv == "f") && !text.StartsWith("-", StringComparison.Ordinal))
					text = "+" + text;
				if (m.Groups[3].Success) {
					var width = int.Parse(m.Groups[3].Value);
					if (flags.Contains("-"))
						text = text.PadRight(width);
					else if (flags.Contains("0") && conv != "s")
						text = text.StartsWith("-", StringComparison.Ordinal) ? "-" + text.Substring(1).PadLeft(width - 1, '0') : text.PadLeft(width, '0');
					else
						text = text.PadLeft(width);
				}
				return text;
			});
		}
	}

	public class Configuration : Java.Lang.Object
	{
		public Configuration()
		{
		}

		public Configuration(Configuration o)
		{
			Orientation = o.Orientation;
			SmallestScreenWidthDp = o.SmallestScreenWidthDp;
			ScreenWidthDp = o.ScreenWidthDp;
			ScreenHeightDp = o.ScreenHeightDp;
			ScreenLayout = o.ScreenLayout;
			DensityDpi = o.DensityDpi;
		}

		public Orientation Orientation { get; set; }
		public int SmallestScreenWidthDp { get; set; }
		public int ScreenWidthDp { get; set; }
		public int ScreenHeightDp { get; set; }
		public ScreenLayout ScreenLayout { get; set; }
		public int DensityDpi { get; set; }

		public Java.Util.Locale Locale
		{
			get { return Java.Util.Locale.Default; }
		}

		public override string ToString()
		{
			return string.Format("{{sw{0}dp w{1}dp h{2}dp {3}dpi {4}}}", SmallestScreenWidthDp, ScreenWidthDp, ScreenHeightDp, DensityDpi, Orientation == Orientation.Landscape ? "land" : "port");
		}
	}

	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
		Square = 3
	}

	[Flags]
	public enum ScreenLayout
	{
		SizeUndefined = 0,
		SizeSmall = 1,
		SizeNormal = 2,
		SizeLarge = 3,
		SizeXlarge = 4,
		SizeMask = 15,
		LongNo = 16,
		LongYes = 32,
		LongMask = 48
	}

	public class AssetManager : Java.Lang.Object
	{
		readonly string _root;

		internal AssetManager(string root)
		{
			_root = root;
		}

		string PathOf(string name)
		{
			return System.IO.Path.Combine(_root ?? "", (name ?? "").TrimStart('/'));
		}

		public System.IO.Stream Open(string fileName)
		{
			var path = PathOf(fileName);
			if (_root == null || !System.IO.File.Exists(path))
				throw new Java.IO.FileNotFoundException(fileName);
			return System.IO.File.OpenRead(path);
		}

		public string[] List(string path)
		{
			var dir = PathOf(path);
			if (_root == null || !System.IO.Directory.Exists(dir))
				return new string[0];
			return System.IO.Directory.GetFileSystemEntries(dir).Select(System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}
	}

	public class TypedArray : Java.Lang.Object
	{
		readonly Resources _resources;
		readonly string[] _values;
		readonly string[] _names;
		readonly List<int> _present = new List<int>();

		TypedArray(Resources resources, string[] values, string[] names)
		{
			_resources = resources;
			_values = values;
			_names = names;
			for (var i = 0; i < values.Length; i++)
				if (values[i] != null)
					_present.Add(i);
		}

		internal static TypedArray Obtain(Resources resources, IAttributeSet set, int[] attrs)
		{
			attrs = attrs ?? new int[0];
			var values = new string[attrs.Length];
			var names = new string[attrs.Length];
			for (var i = 0; i < attrs.Length; i++) {
				string name;
				if (!resources.Table.TryGetName(attrs[i], "attr", out name))
					continue;
				names[i] = name;
				if (set != null)
					values[i] = XmlAttributeSet.FindNonAndroid(set, name);
			}
			return new TypedArray(resources, values, names);
		}

		public int IndexCount
		{
			get { return _present.Count; }
		}

		public int Length()
		{
			return _values.Length;
		}

		public int GetIndex(int at)
		{
			return _present[at];
		}

		public bool HasValue(int index)
		{
			return index >= 0 && index < _values.Length && _values[index] != null;
		}

		public string GetString(int index)
		{
			return HasValue(index) ? _resources.ResolveString(_values[index]) : null;
		}

		public string GetText(int index)
		{
			return GetString(index);
		}

		public int GetInt(int index, int defValue)
		{
			return HasValue(index) ? _resources.ResolveInt(_values[index], _names[index]) : defValue;
		}

		public int GetInteger(int index, int defValue)
		{
			return GetInt(index, defValue);
		}

		public float GetFloat(int index, float defValue)
		{
			// This reads the raw text as a number without following @ references, unlike Android.
			return HasValue(index) ? float.Parse(_values[index], CultureInfo.InvariantCulture) : defValue;
		}

		public bool GetBoolean(int index, bool defValue)
		{
			return HasValue(index) ? _resources.ResolveBoolean(_values[index]) : defValue;
		}

		public int GetResourceId(int index, int defValue)
		{
			if (!HasValue(index))
				return defValue;
			var id = _resources.ResolveResourceId(_values[index]);
			return id == 0 ? defValue : id;
		}

		public float GetDimension(int index, float defValue)
		{
			return HasValue(index) ? _resources.ResolveDimension(_values[index]) : defValue;
		}

		public int GetDimensionPixelSize(int index, int defValue)
		{
			// There is no minimum of 1 for small positive sizes here, unlike GetDimensionPixelSize
			// on Resources and on Android.
			return HasValue(index) ? (int)(_resources.ResolveDimension(_values[index]) + 0.5f) : defValue;
		}

		public Color GetColor(int index, int defValue)
		{
			return HasValue(index) ? _resources.ResolveColor(_values[index]) : new Color(defValue);
		}

		/// <summary>
		/// Does nothing in this stub. Android returns the array to a pool, after which it must not
		/// be used.
		/// </summary>
		public void Recycle()
		{
		}
	}
}
