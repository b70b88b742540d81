/*
 * Holds an image's interaction and zoom state and raises PropertyChanged so bound views can follow
 * it. IsInteracting and IsZoomed notify only when their value actually changes, while ZoomState
 * notifies on every assignment. ResetZoomState clears all three, which can raise up to three
 * events.
 */
using Cirrious.MvvmCross.Plugins.File;
using System.ComponentModel;

namespace MelleRio.Core
{
	public class ZoomedImage : Image, INotifyPropertyChanged
	{
		bool _isInteracting;
		bool _isZoomed;

		ZoomState _zoomState;

		public ZoomedImage ()
		{
		}

		public ZoomedImage(string fileUrl) :
			base(fileUrl)
		{
		}

		/// <summary>
		/// Copies only FileUrl from the given image, and a null image throws when FileUrl is read.
		/// </summary>
		public ZoomedImage(Image image)
		{
			FileUrl = image.FileUrl;
		}

		#region Public properties

		public bool IsInteracting {
			get {
				return _isInteracting;
			} set {
				if (_isInteracting != value) {
					_isInteracting = value;

					if (PropertyChanged != null) {
						var evt = new PropertyChangedEventArgs("IsInteracting");
						PropertyChanged(this, evt);
					}
				}
			}
		}

		public bool IsZoomed {
			get {
				return _isZoomed;
			} set {
				if (_isZoomed != value) {
					_isZoomed = value;					

					if (PropertyChanged != null) {
						var evt = new PropertyChangedEventArgs("IsZoomed");
						PropertyChanged(this, evt);
					}
				}
			}
		}

		public ZoomState ZoomState {
			get {
				return _zoomState;
			} set {
				// There is no equality check here, so assigning the same state, including null
				// twice, still notifies listeners.
				_zoomState = value;

				if (PropertyChanged != null) {
					var evt = new PropertyChangedEventArgs("ZoomState");
					PropertyChanged(this, evt);
				}
			}
		}

		#endregion

		public void ResetZoomState() {
			IsInteracting = false;
			IsZoomed = false;
			ZoomState = null;
		}

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;
	
		#endregion
	}
}
