// Part of the plain stand-in for the Android host (Mono.Android): Android.Graphics.Color, an ARGB colour value.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color : IEquatable<Color>
	{
		readonly int _argb;

		public Color(int argb)
		{
			_argb = argb;
		}

		public byte A { get { return (byte)((_argb >> 24) & 0xff); } }
		public byte R { get { return (byte)((_argb >> 16) & 0xff); } }
		public byte G { get { return (byte)((_argb >> 8) & 0xff); } }
		public byte B { get { return (byte)(_argb & 0xff); } }

		public int ToArgb()
		{
			return _argb;
		}

		static readonly Dictionary<string, int> Named = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {
			{ "black", unchecked((int)0xff000000) }, { "darkgray", unchecked((int)0xff444444) }, { "gray", unchecked((int)0xff888888) },
			{ "lightgray", unchecked((int)0xffcccccc) }, { "white", unchecked((int)0xffffffff) }, { "red", unchecked((int)0xffff0000) },
			{ "green", unchecked((int)0xff00ff00) }, { "blue", unchecked((int)0xff0000ff) }, { "yellow", unchecked((int)0xffffff00) },
			{ "cyan", unchecked((int)0xff00ffff) }, { "magenta", unchecked((int)0xffff00ff) }, { "aqua", unchecked((int)0xff00ffff) },
			{ "fuchsia", unchecked((int)0xffff00ff) }, { "darkgrey", unchecked((int)0xff444444) }, { "grey", unchecked((int)0xff888888) },
			{ "lightgrey", unchecked((int)0xffcccccc) }, { "lime", unchecked((int)0xff00ff00) }, { "maroon", unchecked((int)0xff800000) },
			{ "navy", unchecked((int)0xff000080) }, { "olive", unchecked((int)0xff808000) }, { "purple", unchecked((int)0xff800080) },
			{ "silver", unchecked((int)0xffc0c0c0) }, { "teal", unchecked((int)0xff008080) }
		};

		// #RGB, #ARGB, #RRGGBB, #AARRGGBB or a colour name.
		public static Color ParseColor(string colorString)
		{
			if (string.IsNullOrEmpty(colorString))
				throw new Java.Lang.IllegalArgumentException("Unknown color");
			if (colorString[0] == '#') {
				var hex = colorString.Substring(1);
				// Three- and four-digit forms are doubled digit by digit here, so #F00 gives
				// #FFFF0000. Android's parseColor accepts only six or eight digits and throws for
				// these.
				if (hex.Length == 3 || hex.Length == 4) {
					var expanded = "";
					foreach (var c in hex)
						expanded += new string(c, 2);
					hex = expanded;
				}
				uint value;
				if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) {
					if (hex.Length == 6)
						value |= 0xff000000;
					return new Color(unchecked((int)value));
				}
				throw new Java.Lang.IllegalArgumentException("Unknown color: " + colorString);
			}
			int named;
			if (Named.TryGetValue(colorString, out named))
				return new Color(named);
			throw new Java.Lang.IllegalArgumentException("Unknown color: " + colorString);
		}

		public static Color Black { get { return new Color(unchecked((int)0xff000000)); } }
		public static Color White { get { return new Color(unchecked((int)0xffffffff)); } }
		public static Color Gray { get { return new Color(unchecked((int)0xff888888)); } }
		public static Color Blue { get { return new Color(unchecked((int)0xff0000ff)); } }
		public static Color Transparent { get { return new Color(0); } }

		public bool Equals(Color other) { return _argb == other._argb; }
		public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
		public override int GetHashCode() { return _argb; }
		public static bool operator ==(Color left, Color right) { return left._argb == right._argb; }
		public static bool operator !=(Color left, Color right) { return left._argb != right._argb; }

		public override string ToString()
		{
			return "#" + unchecked((uint)_argb).ToString("X8");
		}
	}
}
