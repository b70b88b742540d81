/*
 * Shows one site's cameras using the shared site detail base, and adds the site's name as Title.
 */
namespace MelleRio.Core
{
    /// <summary>
    /// All cameras of a site in a grid (tablet).
    /// </summary>
    public class SiteDetailViewModel : AbstractSiteDetailViewModel
    {
        public SiteDetailViewModel(ICameraDataService cameraDataService, ICameraImageUpdateService cameraImageUpdateService,
                                   IDataPollingService dataPollingService, ISiteDataService siteDataService)
            : base(cameraDataService, cameraImageUpdateService, dataPollingService, siteDataService)
        {
        }

        public string Title
        {
            // Empty until the base class has set _site. Because no change is raised here, a bound
            // title does not update on its own.
            get { return _site != null ? _site.Name : string.Empty; }
        }
    }
}
