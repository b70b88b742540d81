using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace MelleRio.Core
{
  public partial class SitesGridViewModel
  {
    /// <summary>
    /// Shows the sites and cameras stored locally, with their last images, until the server answers.
    /// </summary>
    private async Task LoadSitesFromCache()
    {
      var cameras = new ObservableCollection<SiteCameraPair>();
      foreach (var site in _siteDataService.Sites)
      {
        var index = 0;
        // The index restarts for each site, so the first camera of every site is the one marked to
        // show the site name.
        foreach (var camera in await _cameraDataService.GetCamerasForSiteAsync(site))
        {
          var pair = new SiteCameraPair(site, camera, (index == 0));
          // The last known image is shown immediately, without a loading indicator.
          pair.Image = _cameraImageUpdateService.RequestLastImage(camera);
          pair.LoadingIndicatorHidden = true;
          cameras.Add(pair);
          index++;
        }
      }

      Cameras = cameras;
      UpdatePollingInformationForVisibleRows();
    }
  }
}
