/*
 * Turns the set of visible collection-view rows into the list of cameras to poll. The VisibleRows
 * setter copies and sorts the incoming indices, treating null as empty. It stores them and
 * recomputes polling only when the sorted sequence differs from the stored one.
 * UpdatePollingInformationForVisibleRows maps each in-range index to the camera in Cameras and
 * gives that one list to both the image update service and the data polling service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;

namespace MelleRio.Core
{
    public abstract partial class AbstractSiteCameraPairCollectionViewPresentingViewModel : MelleRioViewModel
    {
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

                // The comparison uses the sorted copy, so getting the same rows in another order,
                // such as {3,1} after {1,3}, does not trigger a recompute.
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
            // If more rows are visible than there are cameras, nothing is mapped and both services
            // get an empty list; for example, 5 visible rows with 3 cameras polls nothing.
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
            // The data polling service is given the camera set read back from the image service,
            // so both work from the same assignment.
            _dataPollingService.CurrentCameras = _cameraImageUpdateService.Cameras;
        }

        #endregion
    }
}
