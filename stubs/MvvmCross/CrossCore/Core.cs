// Stand-in for MvvmCross 3 (Cirrious.CrossCore.Core): main thread dispatching and singletons.
using System;

namespace Cirrious.CrossCore.Core
{
	public interface IMvxMainThreadDispatcher
	{
		bool RequestMainThreadAction (Action action);
	}

	public abstract class MvxSingleton<TInterface> where TInterface : class
	{
		public static TInterface Instance { get; private set; }

		protected MvxSingleton ()
		{
			// Each new instance simply replaces Instance here, whereas MvvmCross throws once an
			// instance already exists.
			Instance = this as TInterface;
		}
	}

	public abstract class MvxMainThreadDispatchingObject
	{
		protected void InvokeOnMainThread (Action action)
		{
			IMvxMainThreadDispatcher dispatcher;
			// Here the dispatcher is looked up in the container, and with none registered the
			// action runs at once on the calling thread; MvvmCross takes the dispatcher from its
			// singleton and skips the action when there is none.
			if (Mvx.TryResolve (out dispatcher))
				dispatcher.RequestMainThreadAction (action);
			else
				action ();
		}
	}
}

namespace Cirrious.CrossCore.Platform
{
	public interface IMvxTextSerializer
	{
		T DeserializeObject<T> (string inputText);

		string SerializeObject (object toSerialise);
	}

	public interface IMvxJsonConverter : IMvxTextSerializer
	{
	}
}

namespace Cirrious.CrossCore.UI
{
	public class MvxColor
	{
		public MvxColor (int red, int green, int blue, int alpha = 255)
		{
			R = red;
			G = green;
			B = blue;
			A = alpha;
		}

		public int R { get; private set; }

		public int G { get; private set; }

		public int B { get; private set; }

		public int A { get; private set; }

	}

	public static class MvxColors
	{
		public static readonly MvxColor Black = new MvxColor (0, 0, 0);
	}
}

namespace Cirrious.CrossCore.Converters
{
	public interface IMvxValueConverter
	{
		object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

		object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
	}

	public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert (value is TFrom ? (TFrom)value : default(TFrom), targetType, parameter, culture);
		}

		protected virtual TTo Convert (TFrom value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException ();
		}

		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ConvertBack (value is TTo ? (TTo)value : default(TTo), targetType, parameter, culture);
		}

		protected virtual TFrom ConvertBack (TTo value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException ();
		}
	}
}
