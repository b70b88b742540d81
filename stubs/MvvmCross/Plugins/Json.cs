// Stand-in for MvvmCross 3's Json plugin (Cirrious.MvvmCross.Plugins.Json): hands on to Newtonsoft.Json.
using System;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Newtonsoft.Json;

namespace Cirrious.MvvmCross.Plugins.Json
{
	public class MvxJsonConverter : IMvxJsonConverter
	{
		public T DeserializeObject<T> (string inputText)
		{
			// Newtonsoft's default settings apply here, whereas MvvmCross's converter passes
			// serializer settings of its own.
			return JsonConvert.DeserializeObject<T> (inputText);
		}

		public string SerializeObject (object toSerialise)
		{
			return JsonConvert.SerializeObject (toSerialise);
		}
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader ();

		public void EnsureLoaded ()
		{
			Mvx.RegisterSingleton<IMvxJsonConverter> (new MvxJsonConverter ());
		}
	}
}
