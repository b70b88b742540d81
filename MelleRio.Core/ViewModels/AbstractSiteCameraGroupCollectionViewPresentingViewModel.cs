/*
 * Base view model for a collection view in which each row groups up to three cameras of a site.
 * Image updates run only while the view is shown and the app is in the foreground: appearing and
 * entering the foreground start the camera image update service, while disappearing and entering
 * the background stop it. The view reports which rows are visible, and when that set really
 * changes, the cameras in those rows become the set that both the image update service and the
 * data polling service work on. Each incoming image is handed, on the main thread, to the first
 * group that holds that camera.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Cirrious.CrossCore;

using QuasaDex.Core;

namespace MelleRio.Core
{
	public class AbstractSiteCameraGroupCollectionViewPresentingViewModel : MelleRioViewModel
	{
		public AbstractSiteCameraGroupCollectionViewPresentingViewModel (ICameraImageUpdateService cameraImageUpdateService, IDataPollingService dataPollingService)
		{
			this._cameraImageUpdateService = cameraImageUpdateService;
			this._dataPollingService = dataPollingService;
		}

		protected readonly ICameraImageUpdateService _cameraImageUpdateService;
		protected readonly IDataPollingService _dataPollingService;

		public override void OnViewModelWillAppear ()
		{
			base.OnViewModelWillAppear ();
			this.StartUpdatingCurrentImage ();
		}

		public override void OnViewModelWillDisappear ()
		{
			base.OnViewModelWillDisappear ();
			this.StopUpdatingCurrentImage ();
		}

		protected override void OnApplicationWillEnterForegroundMessage (ApplicationWillEnterForegroundMessage message)
		{
			base.OnApplicationWillEnterForegroundMessage (message);
			this.StartUpdatingCurrentImage ();
		}

		protected override void OnApplicationDidEnterBackgroundMessage (ApplicationDidEnterBackgroundMessage message)
		{
			base.OnApplicationDidEnterBackgroundMessage (message);
			this.StopUpdatingCurrentImage ();
		}
			
		/// <summary>
		/// Replacing the collection raises a change notification but does not recompute the polled
		/// cameras; that happens only on the next real change to VisibleRows or on an explicit call
		/// to UpdatePollingInformationForVisibleRows.
		/// </summary>
		ObservableCollection<SiteCameraGroup> _cameras = new ObservableCollection<SiteCameraGroup>();
		public ObservableCollection<SiteCameraGroup> Cameras 
		{
			get { return this._cameras; }
			set
			{
				this._cameras = value;
				this.RaisePropertyChanged (() => this.Cameras);
			}
		}

		void OnImageUpdated (Camera camera, Image image) 
		{
			// The group lookup and the image update run on the main thread because they change
			// objects the view is bound to.
			this.InvokeOnMainThread (() =>
				{
					Mvx.Trace("Success: {0}", camera.Name);
					var group = this.GetFirstOrDefaultGroupForCamera (camera);
					if (group != null) 
					{
						group.UpdateImageForCamera (camera, image);
					}
				});
		}

		void OnImageUpdateFailed (Camera camera, Exception exception)
		{
		}

		void OnUpdateDidStart (Camera camera)
		{			
		}

		/// <summary>
		/// Linear search that compares each of the three camera slots with Camera.Equals; returns
		/// null when no group holds the camera, for example after the collection has been replaced.
		/// </summary>
		SiteCameraGroup GetFirstOrDefaultGroupForCamera (Camera camera)
		{
			foreach (SiteCameraGroup sitecamGroup in this.Cameras) {
				if ((sitecamGroup.Camera1 != null && sitecamGroup.Camera1.Equals (camera)) ||
				    (sitecamGroup.Camera2 != null && sitecamGroup.Camera2.Equals (camera)) ||
				    (sitecamGroup.Camera3 != null && sitecamGroup.Camera3.Equals (camera))) {
					return sitecamGroup;
				}
			}
			return null;
		}

		void StartUpdatingCurrentImage ()
		{
			this._cameraImageUpdateService.StartImageUpdate (OnImageUpdated, OnImageUpdateFailed, OnUpdateDidStart);
		}

		void StopUpdatingCurrentImage ()
		{
			this._cameraImageUpdateService.StopImageUpdate ();
		}			
						
		IList<int> _visibleRows = null;

		public IList<int> VisibleRows
		{
			get { return this._visibleRows; }
			set
			{
				// The reported rows are copied and sorted so that the same rows in a different
				// order compare as equal, and null becomes an empty list. For example, [3, 1, 2]
				// after [1, 2, 3] sorts to [1, 2, 3] and triggers no update.
				var newVisibleRows = new List<int>();
				if (value != null)
				{
					newVisibleRows.AddRange(value);
					newVisibleRows.Sort();
				}

				// I don't know why, but the set of visible rows reported by the collection view changes even if 
				// the visible rows don't actually change (this is noticeable when the collection view is scrolled to
				// the last row and won't move anymore). That's why we have to check if the content actually changed.
				// If it did, we can react to the changes
				if (!this._visibleRows.NullSafeSequenceEqual (newVisibleRows))
				{
					this._visibleRows = newVisibleRows;
					this.UpdatePollingInformationForVisibleRows ();
				}
			}
		}

		protected void UpdatePollingInformationForVisibleRows ()
		{
			var newCurrentCameras = new List<Camera> ();
			// If more rows are reported than groups exist, the row list is ignored and the camera
			// list is emptied; for example, 5 visible rows against 3 groups yields no cameras.
			if (this._visibleRows != null && this._visibleRows.Count <= this.Cameras.Count) {
				foreach (var visibleRow in this._visibleRows) {
					// the rows may still be those of an earlier, longer collection
					if (visibleRow < 0 || visibleRow >= this.Cameras.Count) continue;
					var sitecamgroup = this.Cameras[visibleRow];
					if (sitecamgroup.Camera1 != null) {
						newCurrentCameras.Add (sitecamgroup.Camera1);
					}
					if (sitecamgroup.Camera2 != null) {
						newCurrentCameras.Add (sitecamgroup.Camera2);
					}
					if (sitecamgroup.Camera3 != null) {
						newCurrentCameras.Add (sitecamgroup.Camera3);
					}
				}
			}

			this._cameraImageUpdateService.Cameras = newCurrentCameras;
			// The polling service is given the value that the image update service reports for
			// Cameras after it has just been set.
			this._dataPollingService.CurrentCameras = this._cameraImageUpdateService.Cameras;
		}				
	}
}
