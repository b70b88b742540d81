// Part of the plain stand-in for the Android host (Mono.Android): the resource table behind Android.Content.Res.Resources (the app's Resource class by reflection, Resources/ folders with qualifiers, values XML).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.Content.Res
{
	sealed class ResourceTable
	{
		internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

		static readonly Dictionary<string, string> ClassOfType = new Dictionary<string, string> {
			{ "string", "String" }, { "color", "Color" }, { "bool", "Boolean" }, { "dimen", "Dimension" },
			{ "layout", "Layout" }, { "id", "Id" }, { "menu", "Menu" }, { "drawable", "Drawable" },
			{ "attr", "Attribute" }, { "integer", "Integer" }, { "style", "Style" }, { "anim", "Animation" },
			{ "xml", "Xml" }, { "array", "Array" }, { "raw", "Raw" }, { "mipmap", "Mipmap" }, { "styleable", "Styleable" }
		};

		readonly Type _resourceClass;
		readonly string _resourcesDir;
		Dictionary<string, Dictionary<string, int>> _ids;
		Dictionary<int, KeyValuePair<string, string>> _names;
		Dictionary<string, Dictionary<int, string>> _namesByType;
		List<ValuesFolder> _valueFolders;
		Dictionary<string, Dictionary<string, int>> _attrValues;
		readonly Dictionary<string, Dictionary<string, ValueEntry>> _mergedByConfig = new Dictionary<string, Dictionary<string, ValueEntry>>();
		readonly Dictionary<string, XDocument> _xmlCache = new Dictionary<string, XDocument>();
		readonly object _lock = new object();

		internal sealed class ValueEntry
		{
			public string Type;
			public string Name;
			public string Raw;
			public string File;
		}

		sealed class ValuesFolder
		{
			public string[] Qualifiers;
			public Dictionary<string, ValueEntry> Entries = new Dictionary<string, ValueEntry>();
		}

		internal ResourceTable(Type resourceClass, string appFolder)
		{
			_resourceClass = resourceClass;
			_resourcesDir = appFolder == null ? null : Path.Combine(appFolder, "Resources");
		}

		#region Resource class (ids)

		void EnsureIds()
		{
			lock (_lock) {
				if (_ids != null)
					return;
				var ids = new Dictionary<string, Dictionary<string, int>>();
				var names = new Dictionary<int, KeyValuePair<string, string>>();
				var namesByType = new Dictionary<string, Dictionary<int, string>>();
				if (_resourceClass != null) {
					foreach (var pair in ClassOfType) {
						var nested = _resourceClass.GetNestedType(pair.Value, BindingFlags.Public);
						var map = new Dictionary<string, int>(StringComparer.Ordinal);
						var reverse = new Dictionary<int, string>();
						ids[pair.Key] = map;
						namesByType[pair.Key] = reverse;
						if (nested == null || pair.Key == "styleable")
							continue;
						foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static)) {
							if (field.FieldType != typeof(int))
								continue;
							var value = (int)field.GetValue(null);
							map[field.Name] = value;
							if (!reverse.ContainsKey(value))
								reverse[value] = field.Name;
							if (!names.ContainsKey(value))
								names[value] = new KeyValuePair<string, string>(pair.Key, field.Name);
						}
					}
				}
				_names = names;
				_namesByType = namesByType;
				_ids = ids;
			}
		}

		internal int GetId(string type, string name)
		{
			EnsureIds();
			Dictionary<string, int> map;
			int value;
			if (name == null || !_ids.TryGetValue(type, out map))
				return 0;
			if (map.TryGetValue(name.Replace('.', '_'), out value))
				return value;
			return 0;
		}

		// The name of the id among the fields of Resource.<class of type> (ids of other types may share values).
		internal bool TryGetName(int id, string type, out string name)
		{
			EnsureIds();
			Dictionary<int, string> reverse;
			name = null;
			return _namesByType.TryGetValue(type, out reverse) && reverse.TryGetValue(id, out name);
		}

		internal bool TryGetName(int id, out string type, out string name)
		{
			EnsureIds();
			KeyValuePair<string, string> pair;
			if (_names.TryGetValue(id, out pair)) {
				type = pair.Key;
				name = pair.Value;
				return true;
			}
			type = name = null;
			return false;
		}

		#endregion

		#region Folders and qualifiers

		/// <summary>
		/// Every density qualifier scores 1 here, whatever the device density, unlike Android,
		/// which picks the density closest to the device. A qualifier with no case here, such as
		/// night or ldrtl, drops the whole folder.
		/// </summary>
		internal static int Score(string[] qualifiers, Configuration config)
		{
			long score = 0;
			foreach (var q in qualifiers) {
				Match m;
				if (q == "land" || q == "port") {
					if ((q == "land") != (config.Orientation == Orientation.Landscape))
						return -1;
					score += 1000;
				} else if ((m = Regex.Match(q, "^sw(\\d+)dp$")).Success) {
					var n = int.Parse(m.Groups[1].Value);
					if (config.SmallestScreenWidthDp < n)
						return -1;
					score += 10000000 + n;
				} else if ((m = Regex.Match(q, "^w(\\d+)dp$")).Success) {
					var n = int.Parse(m.Groups[1].Value);
					if (config.ScreenWidthDp < n)
						return -1;
					score += 1000000 + n;
				} else if ((m = Regex.Match(q, "^h(\\d+)dp$")).Success) {
					var n = int.Parse(m.Groups[1].Value);
					if (config.ScreenHeightDp < n)
						return -1;
					score += 100000 + n;
				} else if ((m = Regex.Match(q, "^v(\\d+)$")).Success) {
					var n = int.Parse(m.Groups[1].Value);
					if ((int)Android.OS.Build.VERSION.SdkInt < n)
						return -1;
					score += n;
				} else if (q == "small" || q == "normal" || q == "large" || q == "xlarge") {
					var size = config.ScreenLayout & ScreenLayout.SizeMask;
					var wanted = q == "small" ? ScreenLayout.SizeSmall : q == "normal" ? ScreenLayout.SizeNormal : q == "large" ? ScreenLayout.SizeLarge : ScreenLayout.SizeXlarge;
					if (size < wanted)
						return -1;
					score += 10000;
				} else if (q == "notnight" || q == "ldltr" || q == "nodpi" || q == "anydpi" || q.EndsWith("dpi", StringComparison.Ordinal)) {
					score += 1;
				} else if (Regex.IsMatch(q, "^[a-z]{2}$")) {
					if (q != Java.Util.Locale.Default.Language)
						return -1;
					score += 1000000000;
				} else if ((m = Regex.Match(q, "^r([A-Za-z]{2})$")).Success) {
					if (!string.Equals(m.Groups[1].Value, Java.Util.Locale.Default.Country, StringComparison.OrdinalIgnoreCase))
						return -1;
					score += 100000000;
				} else {
					return -1;
				}
			}
			return (int)Math.Min(score, int.MaxValue);
		}

		// Resources/<kind>[-qualifiers]/<name><ext>, the best match for the configuration.
		internal string FindFile(string kind, string name, Configuration config, params string[] extensions)
		{
			if (_resourcesDir == null || !Directory.Exists(_resourcesDir))
				return null;
			string best = null;
			var bestScore = -1;
			foreach (var dir in Directory.GetDirectories(_resourcesDir)) {
				var folder = Path.GetFileName(dir);
				var parts = folder.Split('-');
				if (parts[0] != kind)
					continue;
				var score = Score(parts.Skip(1).ToArray(), config);
				if (score <= bestScore)
					continue;
				foreach (var ext in extensions) {
					var path = Path.Combine(dir, name + ext);
					if (File.Exists(path)) {
						best = path;
						bestScore = score;
						break;
					}
				}
			}
			return best;
		}

		internal XDocument LoadXml(string path)
		{
			lock (_xmlCache) {
				XDocument doc;
				if (!_xmlCache.TryGetValue(path, out doc)) {
					doc = XDocument.Load(path, LoadOptions.SetLineInfo);
					_xmlCache[path] = doc;
				}
				return doc;
			}
		}

		#endregion

		#region Values

		void EnsureValues()
		{
			lock (_lock) {
				if (_valueFolders != null)
					return;
				var folders = new List<ValuesFolder>();
				var attrValues = new Dictionary<string, Dictionary<string, int>>();
				if (_resourcesDir != null && Directory.Exists(_resourcesDir)) {
					foreach (var dir in Directory.GetDirectories(_resourcesDir).OrderBy(d => d, StringComparer.Ordinal)) {
						var parts = Path.GetFileName(dir).Split('-');
						if (parts[0] != "values")
							continue;
						var folder = new ValuesFolder { Qualifiers = parts.Skip(1).ToArray() };
						foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
							ReadValuesFile(file, folder, attrValues);
						folders.Add(folder);
					}
				}
				_attrValues = attrValues;
				_valueFolders = folders;
			}
		}

		static void ReadValuesFile(string file, ValuesFolder folder, Dictionary<string, Dictionary<string, int>> attrValues)
		{
			var doc = XDocument.Load(file, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo);
			if (doc.Root == null)
				return;
			foreach (var element in doc.Root.Elements()) {
				var tag = element.Name.LocalName;
				var name = (string)element.Attribute("name");
				if (name == null)
					continue;
				string type;
				// Only these tags yield values in this stub. String-array, plurals and style
				// entries are skipped, so Resources cannot return them as Android does.
				switch (tag) {
				case "string": type = "string"; break;
				case "color": type = "color"; break;
				case "bool": type = "bool"; break;
				case "dimen": type = "dimen"; break;
				case "integer": type = "integer"; break;
				case "item": type = (string)element.Attribute("type"); break;
				case "attr": ReadAttr(element, attrValues); continue;
				case "declare-styleable":
					foreach (var attr in element.Elements("attr"))
						ReadAttr(attr, attrValues);
					continue;
				default: continue;
				}
				if (type == null)
					continue;
				var entry = new ValueEntry { Type = type, Name = name.Replace('.', '_'), File = file, Raw = InnerText(element) };
				folder.Entries[type + "/" + entry.Name] = entry;
			}
		}

		static void ReadAttr(XElement attr, Dictionary<string, Dictionary<string, int>> attrValues)
		{
			var name = (string)attr.Attribute("name");
			if (name == null)
				return;
			foreach (var value in attr.Elements().Where(e => e.Name.LocalName == "enum" || e.Name.LocalName == "flag")) {
				Dictionary<string, int> map;
				if (!attrValues.TryGetValue(name, out map))
					attrValues[name] = map = new Dictionary<string, int>();
				map[(string)value.Attribute("name")] = ParseInt((string)value.Attribute("value"));
			}
		}

		/// <summary>
		/// Bold, italic and other tags inside a value are dropped and only their text is kept, so
		/// styled strings lose their spans, unlike Android's GetText.
		/// </summary>
		static string InnerText(XElement element)
		{
			var sb = new StringBuilder();
			foreach (var node in element.DescendantNodes()) {
				var text = node as XText;
				if (text != null)
					sb.Append(text.Value);
			}
			return Unescape(sb.ToString());
		}

		// Android string rules: quotes keep whitespace, otherwise it collapses; backslash escapes.
		internal static string Unescape(string raw)
		{
			var sb = new StringBuilder();
			var quoted = false;
			var lastSpace = false;
			for (var i = 0; i < raw.Length; i++) {
				var c = raw[i];
				if (c == '"') {
					quoted = !quoted;
					continue;
				}
				if (c == '\\' && i + 1 < raw.Length) {
					var n = raw[++i];
					switch (n) {
					case 'n': sb.Append('\n'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						if (i + 4 < raw.Length) {
							sb.Append((char)int.Parse(raw.Substring(i + 1, 4), NumberStyles.HexNumber));
							i += 4;
						}
						break;
					default: sb.Append(n); break;
					}
					lastSpace = false;
					continue;
				}
				if (!quoted && char.IsWhiteSpace(c)) {
					if (!lastSpace)
						sb.Append(' ');
					lastSpace = true;
					continue;
				}
				sb.Append(c);
				lastSpace = false;
			}
			return quoted ? sb.ToString() : sb.ToString().Trim();
		}

		internal ValueEntry GetValue(string type, string name, Configuration config)
		{
			EnsureValues();
			Dictionary<string, ValueEntry> merged;
			var key = ConfigKey(config);
			lock (_mergedByConfig) {
				if (!_mergedByConfig.TryGetValue(key, out merged)) {
					merged = new Dictionary<string, ValueEntry>();
					var matching = _valueFolders.Select(f => new { Folder = f, Score = Score(f.Qualifiers, config) }).Where(x => x.Score >= 0).OrderBy(x => x.Score);
					foreach (var item in matching)
						foreach (var pair in item.Folder.Entries)
							merged[pair.Key] = pair.Value;
					_mergedByConfig[key] = merged;
				}
			}
			ValueEntry entry;
			merged.TryGetValue(type + "/" + name.Replace('.', '_'), out entry);
			return entry;
		}

		internal int? GetAttrEnumValue(string attrName, string value)
		{
			EnsureValues();
			Dictionary<string, int> map;
			if (!_attrValues.TryGetValue(attrName, out map))
				return null;
			var result = 0;
			foreach (var part in value.Split('|')) {
				int v;
				if (!map.TryGetValue(part.Trim(), out v))
					return null;
				result |= v;
			}
			return result;
		}

		static string ConfigKey(Configuration config)
		{
			return string.Join(",", config.Orientation, config.SmallestScreenWidthDp, config.ScreenWidthDp, config.ScreenHeightDp, config.ScreenLayout, Java.Util.Locale.Default);
		}

		internal static int ParseInt(string value)
		{
			value = value.Trim();
			if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return unchecked((int)uint.Parse(value.Substring(2), NumberStyles.HexNumber));
			return int.Parse(value, CultureInfo.InvariantCulture);
		}

		#endregion

		// "@[+][package:]type/name" → (type, name, isAndroid). False for anything else.
		internal static bool TryParseReference(string value, out string type, out string name, out bool isAndroid)
		{
			type = name = null;
			isAndroid = false;
			if (string.IsNullOrEmpty(value) || value[0] != '@' || value == "@null")
				return false;
			var s = value.Substring(1);
			if (s.StartsWith("+", StringComparison.Ordinal))
				s = s.Substring(1);
			var colon = s.IndexOf(':');
			if (colon >= 0) {
				isAndroid = s.Substring(0, colon) == "android";
				s = s.Substring(colon + 1);
			}
			var slash = s.IndexOf('/');
			if (slash < 0)
				return false;
			type = s.Substring(0, slash);
			name = s.Substring(slash + 1);
			return true;
		}
	}
}
