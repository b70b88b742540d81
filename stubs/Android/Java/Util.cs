// Part of the plain stand-in for the Android host (Mono.Android): Java.Util.Locale from the process culture.
using System.Globalization;

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		public Locale(string language, string country)
		{
			Language = language ?? "";
			Country = country ?? "";
		}

		public static Locale Default
		{
			get
			{
				var culture = CultureInfo.CurrentCulture;
				var language = culture.TwoLetterISOLanguageName;
				if (language == "iv")
					language = "en";
				var country = "";
				// For a culture name with a script part, such as "sr-Latn-RS", the country becomes
				// "LATN-RS", not "RS" as in Java.
				var dash = culture.Name.IndexOf('-');
				if (dash > 0)
					country = culture.Name.Substring(dash + 1).ToUpperInvariant();
				return new Locale(language, country);
			}
		}

		public string Language { get; private set; }

		public string Country { get; private set; }

		public override string ToString()
		{
			return Country.Length > 0 ? Language + "_" + Country : Language;
		}
	}
}
