// Part of the plain stand-in for the Android host (Mono.Android): Android.Util (IAttributeSet over layout XML, DisplayMetrics, TypedValue, Log).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace Android.Util
{
	public interface IAttributeSet
	{
		int AttributeCount { get; }
		string ClassAttribute { get; }
		string IdAttribute { get; }
		string PositionDescription { get; }
		string GetAttributeName(int index);
		string GetAttributeNamespace(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceURI, string name);
		bool GetAttributeBooleanValue(int index, bool defaultValue);
		bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
		int GetAttributeIntValue(int index, int defaultValue);
		int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);
		int GetAttributeResourceValue(int index, int defaultValue);
		int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
		int GetIdAttributeResourceValue(int defaultValue);
	}

	// The attributes of one element of a layout/menu XML file.
	public sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		readonly List<XAttribute> _attributes = new List<XAttribute>();
		readonly string _file;
		readonly int _line;

		public XmlAttributeSet(XElement element, string file)
		{
			Element = element;
			_file = file;
			foreach (var attribute in element.Attributes())
				if (!attribute.IsNamespaceDeclaration)
					_attributes.Add(attribute);
			var info = (IXmlLineInfo)element;
			_line = info.HasLineInfo() ? info.LineNumber : 0;
		}

		public XElement Element { get; private set; }

		public string File { get { return _file; } }

		public int AttributeCount
		{
			get { return _attributes.Count; }
		}

		public string ClassAttribute
		{
			get { return (string)Element.Attribute("class"); }
		}

		public string IdAttribute
		{
			get { return GetAttributeValue(AndroidNamespace, "id"); }
		}

		public string PositionDescription
		{
			get { return string.Format("{0} line #{1}", _file, _line); }
		}

		public string GetAttributeName(int index)
		{
			return _attributes[index].Name.LocalName;
		}

		public string GetAttributeNamespace(int index)
		{
			return _attributes[index].Name.NamespaceName;
		}

		public string GetAttributeValue(int index)
		{
			return _attributes[index].Value;
		}

		public string GetAttributeValue(string namespaceURI, string name)
		{
			var attribute = Element.Attribute(XName.Get(name, namespaceURI ?? ""));
			return attribute == null ? null : attribute.Value;
		}

		public bool GetAttributeBooleanValue(int index, bool defaultValue)
		{
			return ToBool(GetAttributeValue(index), defaultValue);
		}

		public bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue)
		{
			return ToBool(GetAttributeValue(namespaceURI, attribute), defaultValue);
		}

		public int GetAttributeIntValue(int index, int defaultValue)
		{
			return ToInt(GetAttributeValue(index), defaultValue);
		}

		public int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue)
		{
			return ToInt(GetAttributeValue(namespaceURI, attribute), defaultValue);
		}

		public int GetAttributeResourceValue(int index, int defaultValue)
		{
			return ToResource(GetAttributeValue(index), defaultValue);
		}

		public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
		{
			return ToResource(GetAttributeValue(namespaceURI, attribute), defaultValue);
		}

		public int GetIdAttributeResourceValue(int defaultValue)
		{
			return ToResource(IdAttribute, defaultValue);
		}

		static bool ToBool(string value, bool defaultValue)
		{
			if (value == null)
				return defaultValue;
			return value == "true" || (value.StartsWith("@", StringComparison.Ordinal) && Android.App.ActivityThread.AppResources.ResolveBoolean(value));
		}

		static int ToInt(string value, int defaultValue)
		{
			if (value == null)
				return defaultValue;
			int result;
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			return Android.App.ActivityThread.AppResources.ResolveInt(value, null);
		}

		static int ToResource(string value, int defaultValue)
		{
			if (value == null)
				return defaultValue;
			var id = Android.App.ActivityThread.AppResources.ResolveResourceId(value);
			return id == 0 ? defaultValue : id;
		}

		// The value of attribute "name" in any namespace other than android's (e.g. local:MvxBind), or null.
		internal static string FindNonAndroid(IAttributeSet set, string name)
		{
			for (var i = 0; i < set.AttributeCount; i++) {
				var attrName = set.GetAttributeName(i);
				var colon = attrName.IndexOf(':');
				if (colon >= 0)
					attrName = attrName.Substring(colon + 1);
				if (attrName != name)
					continue;
				var ns = set.GetAttributeNamespace(i);
				if (ns == AndroidNamespace)
					continue;
				return set.GetAttributeValue(i);
			}
			return null;
		}

		internal static XmlAttributeSet Empty
		{
			get { return new XmlAttributeSet(new XElement("view"), "(code)"); }
		}
	}

	public enum DisplayMetricsDensity
	{
		Low = 120,
		Medium = 160,
		Default = 160,
		Tv = 213,
		High = 240,
		Xhigh = 320,
		Xxhigh = 480,
		Xxxhigh = 640
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }
		public DisplayMetricsDensity DensityDpi { get; set; }
		public float ScaledDensity { get; set; }
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Xdpi { get; set; }
		public float Ydpi { get; set; }

		public void SetTo(DisplayMetrics o)
		{
			Density = o.Density;
			DensityDpi = o.DensityDpi;
			ScaledDensity = o.ScaledDensity;
			WidthPixels = o.WidthPixels;
			HeightPixels = o.HeightPixels;
			Xdpi = o.Xdpi;
			Ydpi = o.Ydpi;
		}
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5
	}

	public class TypedValue : Java.Lang.Object
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit) {
			case ComplexUnitType.Dip: return value * metrics.Density;
			case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
			case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
			case ComplexUnitType.In: return value * metrics.Xdpi;
			case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
			default: return value;
			}
		}
	}

	public class AndroidException : Java.Lang.Exception
	{
		public AndroidException(string message) : base(message) { }
	}

	public static class Log
	{
		static int Write(string level, string tag, string message)
		{
			Console.Error.WriteLine("{0}/{1}: {2}", level, tag, message);
			// Always returns 0 here and writes to the process's standard error, whereas Android's
			// Log returns the number of bytes written to the system log.
			return 0;
		}

		static string Format(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}

		public static int Debug(string tag, string format, params object[] args) { return Write("D", tag, Format(format, args)); }
		public static int Info(string tag, string format, params object[] args) { return Write("I", tag, Format(format, args)); }
		public static int Error(string tag, string format, params object[] args) { return Write("E", tag, Format(format, args)); }
	}
}
