// Part of the plain stand-in for the Android host (Mono.Android): Android.Net.Uri.
using System;

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object
	{
		public static Uri Parse(string uriString)
		{
			return new StringUri(uriString);
		}

		public abstract string Scheme { get; }
		public abstract string Host { get; }
		public abstract string Path { get; }
		public abstract string LastPathSegment { get; }

		sealed class StringUri : Uri
		{
			readonly string _text;
			readonly System.Uri _parsed;

			public StringUri(string text)
			{
				_text = text ?? "";
				System.Uri.TryCreate(_text, UriKind.Absolute, out _parsed);
			}

			public override string Scheme
			{
				get
				{
					var colon = _text.IndexOf(':');
					var slash = _text.IndexOf('/');
					return colon > 0 && (slash < 0 || colon < slash) ? _text.Substring(0, colon) : null;
				}
			}

			public override string Host
			{
				get { return _parsed == null || _parsed.IsFile ? null : _parsed.Host; }
			}

			public override string Path
			{
				get
				{
					// System.Uri drops . and .. segments from AbsolutePath, while Android's
					// getPath keeps them as written.
					if (_parsed != null)
						return System.Uri.UnescapeDataString(_parsed.AbsolutePath);
					// A string that does not parse gives its raw text before ? or # with no
					// percent-decoding, where Android decodes the path.
					var query = _text.IndexOfAny(new[] { '?', '#' });
					return query >= 0 ? _text.Substring(0, query) : _text;
				}
			}

			public override string LastPathSegment
			{
				get
				{
					var path = Path;
					if (string.IsNullOrEmpty(path))
						return null;
					var trimmed = path.TrimEnd('/');
					return trimmed.Substring(trimmed.LastIndexOf('/') + 1);
				}
			}

			public override string ToString()
			{
				return _text;
			}

			public override bool Equals(object obj)
			{
				var other = obj as StringUri;
				return other != null && other._text == _text;
			}

			public override int GetHashCode()
			{
				return _text.GetHashCode();
			}
		}
	}
}
