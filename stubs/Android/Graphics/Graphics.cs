// Part of the plain stand-in for the Android host (Mono.Android): Android.Graphics Bitmap/BitmapFactory (real image sizes from file headers, no pixels), Matrix (real 3x3 math), PointF, drawables.
using System;
using System.IO;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object
	{
		internal Bitmap(int width, int height, string path)
		{
			Width = width;
			Height = height;
			Path = path;
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		// Where the image came from (file path or resource file), for the host's printing.
		public string Path { get; private set; }

		public bool IsRecycled { get; private set; }

		public void Recycle()
		{
			IsRecycled = true;
		}

		public override string ToString()
		{
			return string.Format("Bitmap {0}x{1} {2}", Width, Height, Path);
		}
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
			public string OutMimeType { get; set; }
		}

		public static Bitmap DecodeFile(string pathName)
		{
			return DecodeFile(pathName, null);
		}

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (pathName == null || !File.Exists(pathName))
				return null;
			return Decode(File.ReadAllBytes(pathName), pathName, opts);
		}

		static Bitmap Decode(byte[] data, string path, Options opts)
		{
			int width, height;
			string mime;
			// Only PNG, GIF and JPEG headers are read. Other files, such as WebP or BMP, which
			// Android decodes, give null here.
			if (!ReadSize(data, out width, out height, out mime))
				return null;
			// Any factor above 1 divides the size here, so width 100 with 3 gives 33. Android
			// rounds InSampleSize down to a power of two, which gives 50.
			var sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			width = Math.Max(1, width / sample);
			height = Math.Max(1, height / sample);
			if (opts != null) {
				opts.OutWidth = width;
				opts.OutHeight = height;
				opts.OutMimeType = mime;
				if (opts.InJustDecodeBounds)
					return null;
			}
			return new Bitmap(width, height, path);
		}

		// PNG, JPEG and GIF headers.
		static bool ReadSize(byte[] d, out int width, out int height, out string mime)
		{
			width = height = 0;
			mime = null;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') {
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				mime = "image/png";
				return width > 0 && height > 0;
			}
			if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F') {
				width = d[6] | (d[7] << 8);
				height = d[8] | (d[9] << 8);
				mime = "image/gif";
				return width > 0 && height > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8) {
				var i = 2;
				while (i + 9 < d.Length) {
					if (d[i] != 0xFF) {
						i++;
						continue;
					}
					var marker = d[i + 1];
					if (marker == 0xFF) {
						i++;
						continue;
					}
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) {
						i += 2;
						continue;
					}
					var length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						mime = "image/jpeg";
						return width > 0 && height > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}

	public class Matrix : Java.Lang.Object
	{
		readonly float[] _v = new float[9];

		public Matrix()
		{
			Reset();
		}

		public bool IsIdentity
		{
			get
			{
				return _v[0] == 1 && _v[1] == 0 && _v[2] == 0 && _v[3] == 0 && _v[4] == 1 && _v[5] == 0 && _v[6] == 0 && _v[7] == 0 && _v[8] == 1;
			}
		}

		public void Reset()
		{
			Array.Clear(_v, 0, 9);
			_v[0] = _v[4] = _v[8] = 1;
		}

		public void Set(Matrix src)
		{
			if (src == null)
				Reset();
			else
				Array.Copy(src._v, _v, 9);
		}

		public void SetValues(float[] values)
		{
			Array.Copy(values, _v, 9);
		}

		public void GetValues(float[] values)
		{
			Array.Copy(_v, values, 9);
		}

		public void SetScale(float sx, float sy)
		{
			Reset();
			_v[0] = sx;
			_v[4] = sy;
		}

		static float[] Multiply(float[] a, float[] b)
		{
			var r = new float[9];
			for (var row = 0; row < 3; row++)
				for (var col = 0; col < 3; col++)
					r[row * 3 + col] = a[row * 3] * b[col] + a[row * 3 + 1] * b[3 + col] + a[row * 3 + 2] * b[6 + col];
			return r;
		}

		static float[] Scale(float sx, float sy, float px, float py)
		{
			return new[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1f };
		}

		static float[] Translate(float dx, float dy)
		{
			return new[] { 1f, 0, dx, 0, 1f, dy, 0, 0, 1f };
		}

		public bool PostScale(float sx, float sy)
		{
			return PostScale(sx, sy, 0, 0);
		}

		public bool PostScale(float sx, float sy, float px, float py)
		{
			Array.Copy(Multiply(Scale(sx, sy, px, py), _v), _v, 9);
			return true;
		}

		public bool PostTranslate(float dx, float dy)
		{
			Array.Copy(Multiply(Translate(dx, dy), _v), _v, 9);
			return true;
		}

		public override string ToString()
		{
			return "Matrix{[" + string.Join(", ", _v) + "]}";
		}
	}

	public class PointF : Java.Lang.Object
	{
		public PointF()
		{
		}

		public float X { get; set; }
		public float Y { get; set; }

		public void Set(PointF p)
		{
			X = p.X;
			Y = p.Y;
		}
	}

}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		// The drawable resource it was loaded from (0 when none), for the host's printing.
		public int ResourceId { get; internal set; }
	}

	public class BitmapDrawable : Drawable
	{
		/// <summary>
		/// res is ignored, so no density is set. Android takes the bitmap's target density from the
		/// resources' display density.
		/// </summary>
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; private set; }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }
	}
}
