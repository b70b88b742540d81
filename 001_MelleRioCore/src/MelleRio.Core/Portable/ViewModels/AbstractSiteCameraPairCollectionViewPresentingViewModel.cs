using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;

namespace MelleRio.Core
{
    public abstract class AbstractSiteCameraPairCollectionViewPresentingViewModel : MelleRioViewModel
    {
        #region Variables

        protected readonly ICameraImageUpdateService _cameraImageUpdateService;
        private readonly IDataPollingService _dataPollingService;

        #endregion

        #region Cameras

        public AbstractSiteCameraPairCollectionViewPresentingViewModel(ICameraImageUpdateService cameraImageUpdateService, IDataPollingService dataPollingService)
        {
            _cameraImageUpdateService = cameraImageUpdateService;
            _dataPollingService = dataPollingService;
        }

        #endregion

        #region List Item Management

        private IList<SiteCameraPair> cameras = null;

        public IList<SiteCameraPair> Cameras
        {
            get
            {
                if (cameras == null)
                    cameras = new List<SiteCameraPair>();

                return cameras;
            }
            set
            {
                this.cameras = value;
                this.RaisePropertyChanged(() => this.Cameras);
            }
        }

        #endregion

        #region Polling

        private IList<int> _visibleRows;

        public IList<int> VisibleRows
        {
            get { return _visibleRows; }
            set
            {
                List<int> sortedVisibleNotNullRows = new List<int>();

                if (value != null)
                {
                    sortedVisibleNotNullRows.AddRange(value);
                    sortedVisibleNotNullRows.Sort();
                }

                if (_visibleRows.NullSafeSequenceEqual(sortedVisibleNotNullRows) == false)
                {
                    _visibleRows = sortedVisibleNotNullRows;
                    UpdatePollingInformationForVisibleRows();
                }
            }
        }

        protected void UpdatePollingInformationForVisibleRows()
        {
            List<Camera> camerasToPoll = new List<Camera>();
            if ((_visibleRows != null) && (_visibleRows.Count <= Cameras.Count))
            {
                foreach (int rowIndex in _visibleRows)
                {
                    // The checking for bounds is here specifically because we need to do bounds checking!
                    // The data set for the data collection view can reorder/change as a result of our reactions to the cell becoming visible
                    if (rowIndex < 0 || rowIndex >= Cameras.Count) continue;
                    SiteCameraPair pair = Cameras[rowIndex];
                    camerasToPoll.Add(pair.Camera);
                }
            }

            _cameraImageUpdateService.Cameras = camerasToPoll;
            _dataPollingService.CurrentCameras = _cameraImageUpdateService.Cameras;
        }

        #endregion
    }
}
