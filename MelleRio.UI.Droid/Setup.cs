/*
 * MvvmCross start-up for the app. It creates the core App and a MultiRegionPresenter.
 * InitializeFirstChance starts crash monitoring and registers the platform services, some at once
 * and the rest built on first resolve. InitializeLastChance, which runs after those registrations,
 * registers the bundled CA certificate with the self-signed certificate service. An "Object"
 * binding target is also added for Action<object> values.
 */
using System;
using Android.Content;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using MelleRio.Core;
using QuasaDex.Core.Backup;
using QuasaDex.Core.Localization;
using QuasaDex.Core.UserPreferences;
using QuasaDex.Shared;
using QuasaDex.Shared.Bindings;
using QuasaDex.Shared.Security;
using QuasaDex.UI.Droid;

namespace MelleRio.UI.Droid
{
	/// <summary>
	/// The app's start-up: creates the core App and registers the platform services.
	/// </summary>
	public class Setup : AbstractSetup
	{
		private const string CrashReportIdentifier = "SiteMonitorAndroid";
		private const string ServerCertificateAssetName = "sitemonitor_ca.crt";

		public Setup(Context applicationContext) : base(applicationContext)
		{
		}

		protected override IMvxApplication CreateApp()
		{
			return new App();
		}

		protected override IMvxAndroidViewPresenter CreateViewPresenter()
		{
			// MelleRioActivity casts the resolved IMvxAndroidViewPresenter to
			// IMultiRegionPresenter in order to register. A presenter of another type would make
			// that cast return null.
			return new MultiRegionPresenter();
		}

		protected override void InitializeFirstChance()
		{
			// Started before the registrations, so exceptions thrown by them are caught by the
			// monitor too.
			new UncaughtExceptionHandler(CrashReportIdentifier).StartMonitoringUncaughtExceptions();

			// These four are built immediately with the application context. The lazy ones below
			// are built on first resolve, with constructor arguments taken from the container,
			// such as IMvxAndroidGlobals for VersionService.
			Mvx.RegisterSingleton<IUserPreferencesService>(new UserPreferencesService(ApplicationContext));
			Mvx.RegisterSingleton<IPlatformService>(new PlatformService(ApplicationContext));
			Mvx.RegisterSingleton<IPreferredLanguageService>(new PreferredLanguageService());
			Mvx.RegisterSingleton<IBackupService>(new NoOpBackupService());
			Mvx.LazyConstructAndRegisterSingleton<IAlertService, AlertService>();
			Mvx.LazyConstructAndRegisterSingleton<IDeviceInfoService, DeviceInfoService>();
			Mvx.LazyConstructAndRegisterSingleton<IVersionService, VersionService>();
			Mvx.LazyConstructAndRegisterSingleton<IPlatformPushService, PushService>();
			Mvx.LazyConstructAndRegisterSingleton<ICameraRollService, CameraRollService>();
			Mvx.LazyConstructAndRegisterSingleton<IFileSystemService, FileSystemService>();
			Mvx.LazyConstructAndRegisterSingleton<ILoginDataService, LoginDataService>();
			Mvx.LazyConstructAndRegisterSingleton<IAssetBundleService, AssetBundleService>();
			Mvx.LazyConstructAndRegisterSingleton<ICertificateDataService, CertificateDataService>();
			Mvx.LazyConstructAndRegisterSingleton<ISelfSignedCertificateService, SelfSignedCertificateService>();
		}

		protected override void InitializeLastChance()
		{
			// the server's certificate is issued by the CA the app ships
			var assets = Mvx.Resolve<IAssetBundleService>();
			// The asset's bytes are read through the asset service and parsed under the same name.
			// This needs the lazy registrations made in InitializeFirstChance.
			var certificate = Mvx.Resolve<ICertificateDataService>().CertificateFromCertFile(ServerCertificateAssetName, assets.ReadData(ServerCertificateAssetName));
			Mvx.Resolve<ISelfSignedCertificateService>().RegisterSelfSignedCertificate(certificate);
		}

		protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
		{
			base.FillTargetFactories(registry);
			// Called after the base method, so the base factories stay registered and this one is
			// added alongside them.
			registry.RegisterCustomBindingFactory<Action<object>>("Object", action => new ActionCallingBinding(action));
		}
	}
}
