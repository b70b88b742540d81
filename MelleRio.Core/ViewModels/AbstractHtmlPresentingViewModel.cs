/*
 * Shows an HTML asset bundled with the app. Subclasses supply only the asset name. Each time the
 * view appears, the asset's bytes are read through IAssetBundleService and decoded as UTF-8 into
 * HtmlString, whose change notification updates the bound view.
 */
using System.Text;

namespace MelleRio.Core
{
    /// <summary>
    /// Presents an HTML page shipped with the app as an asset.
    /// </summary>
    public abstract class AbstractHtmlPresentingViewModel : MelleRioViewModel
    {
        private readonly IAssetBundleService _assetBundleService;

        private string _htmlString;

        protected AbstractHtmlPresentingViewModel(IAssetBundleService assetBundleService)
        {
            _assetBundleService = assetBundleService;
        }

        protected abstract string AssetName { get; }

        /// <summary>Loads the page once the view is bound to it.</summary>
        public override void OnViewModelWillAppear()
        {
            base.OnViewModelWillAppear();
            // The asset is read again on every appearance. Its bytes must be UTF-8, or the decoded
            // text will be garbled.
            HtmlString = Encoding.UTF8.GetString(_assetBundleService.ReadData(AssetName));
        }

        public string HtmlString
        {
            get { return _htmlString; }
            private set
            {
                _htmlString = value;
                RaisePropertyChanged(() => HtmlString);
            }
        }
    }

    public class ImprintViewModel : AbstractHtmlPresentingViewModel
    {
        public ImprintViewModel(IAssetBundleService assetBundleService) : base(assetBundleService)
        {
        }

        protected override string AssetName
        {
            // The name the asset bundle service is asked for.
            get { return "imprint.html"; }
        }
    }

    public class LicensesViewModel : AbstractHtmlPresentingViewModel
    {
        public LicensesViewModel(IAssetBundleService assetBundleService) : base(assetBundleService)
        {
        }

        protected override string AssetName
        {
            get { return "licenses.html"; }
        }
    }
}
