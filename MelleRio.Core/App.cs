/*
 * Registers the core services of the app as lazy singletons in the MvvmCross container. Each
 * implementation is built on its first Resolve, and its constructor dependencies are resolved from
 * the same container at that time. Because of this, the registration order inside Initialize does
 * not matter. Every dependency must still be registered before the first resolve that needs it;
 * this includes the services and plugins that are registered outside this method.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using QuasaDex.Core.Caching;

namespace MelleRio.Core
{
	/// <summary>
	/// The portable application: registers the core services. The platform's setup registers the platform services
	/// (platform, alerts, device info, version, push, camera roll, file system, login data, user preferences, backup, assets).
	/// </summary>
	public class App : MvxApplication
	{
		/// <summary>
		/// MvvmCross calls this during setup, before the app start navigates to the first view
		/// model.
		/// </summary>
		public override void Initialize()
		{
			// network and storage
			Mvx.LazyConstructAndRegisterSingleton<IRestHelperService, RestHelperService>();
			// Only the interface is stored here; nothing is constructed until a consumer first
			// resolves it.
			Mvx.LazyConstructAndRegisterSingleton<ILocalStorageService, FileLocalStorageService>();
			Mvx.LazyConstructAndRegisterSingleton<ICacheService, CacheService>();
			Mvx.LazyConstructAndRegisterSingleton<IDownloadService, DownloadService>();

			// server requests
			Mvx.LazyConstructAndRegisterSingleton<ILoginService, LoginService>();
			Mvx.LazyConstructAndRegisterSingleton<IUserService, UserService>();
			Mvx.LazyConstructAndRegisterSingleton<ISiteService, SiteService>();
			Mvx.LazyConstructAndRegisterSingleton<ICameraService, CameraService>();
			Mvx.LazyConstructAndRegisterSingleton<IEventService, EventService>();
			Mvx.LazyConstructAndRegisterSingleton<ISiteArmingService, SiteArmingService>();
			Mvx.LazyConstructAndRegisterSingleton<ISiteLocationService, SiteLocationService>();
			Mvx.LazyConstructAndRegisterSingleton<IPasswordService, PasswordService>();
			Mvx.LazyConstructAndRegisterSingleton<IProviderService, ProviderService>();
			Mvx.LazyConstructAndRegisterSingleton<IPushSettingsService, PushSettingsService>();

			// data
			Mvx.LazyConstructAndRegisterSingleton<IUserDataService, UserDataService>();
			Mvx.LazyConstructAndRegisterSingleton<ISiteDataService, SiteDataService>();
			Mvx.LazyConstructAndRegisterSingleton<ICameraDataService, CameraDataService>();
			Mvx.LazyConstructAndRegisterSingleton<IEventDataService, EventDataService>();
			Mvx.LazyConstructAndRegisterSingleton<IDataPollingService, DataPollingService>();

			// camera images
			Mvx.LazyConstructAndRegisterSingleton<ICameraSchedulingService, CameraSchedulingService>();
			Mvx.LazyConstructAndRegisterSingleton<ICameraImageUrlCacheService, CameraImageUrlCacheService>();
			// Its constructor also needs IMvxRestClient, IMvxFileStore and ILoginDataService, none
			// of which are registered in this method.
			Mvx.LazyConstructAndRegisterSingleton<ICameraImageDownloadService, CameraImageDownloadService>();
			Mvx.LazyConstructAndRegisterSingleton<ICameraImageUpdateService, CameraImageUpdateService>();
			Mvx.LazyConstructAndRegisterSingleton<IQualityService, QualityService>();
			Mvx.LazyConstructAndRegisterSingleton<IDiskUsageAwareCameraRollService, DiskUsageAwareCameraRollService>();

			// processes
			Mvx.LazyConstructAndRegisterSingleton<ILoginProcessService, LoginProcessService>();
			Mvx.LazyConstructAndRegisterSingleton<IUserPasswordService, UserPasswordService>();
			Mvx.LazyConstructAndRegisterSingleton<ICleanupService, CleanupService>();
			Mvx.LazyConstructAndRegisterSingleton<IOnLogoutService, OnLogoutService>();
			Mvx.LazyConstructAndRegisterSingleton<IEventViewModelDispatcherService, EventViewModelDispatcherService>();

			// appearance
			Mvx.LazyConstructAndRegisterSingleton<IColorAppearanceService, ColorAppearanceService>();
			Mvx.LazyConstructAndRegisterSingleton<IFontAppearanceService, FontAppearanceService>();
		}
	}
}
