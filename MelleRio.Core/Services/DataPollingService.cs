/*
 * Polls the event, site and camera data services in a loop until it is stopped. StartPolling
 * creates a cancellation source, then in each round refreshes events and sites, waits ten seconds,
 * and refreshes whatever cameras CurrentCameras holds at that moment. StopPolling cancels the
 * pending delay and clears the source, so a later StartPolling can begin a new loop. Calling
 * StartPolling while a loop is running returns at once.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Cirrious.CrossCore;
using System;

namespace MelleRio.Core
{
	public class DataPollingService : IDataPollingService
	{
		const int TimeBetweenPollsInMilliseconds = 10000;
		IEventDataService _eventDataService;
		ISiteDataService _siteDataService;
		ICameraDataService _cameraDataService;
		CancellationTokenSource _cancellationSource;
		
		public DataPollingService (IEventDataService eventDataService, ISiteDataService siteDataService, ICameraDataService cameraDataService)
		{
			this._eventDataService = eventDataService;
			this._siteDataService = siteDataService;
			this._cameraDataService = cameraDataService;
		}

		/// <summary>
		/// Set from outside, for example by the camera collection view models when their visible
		/// rows change; it is read after each delay.
		/// </summary>
		public IList<Camera> CurrentCameras { get; set;}

		// Start the loop that queries for the data at a regular interval			
		public async Task StartPolling ()
		{
			if (this._cancellationSource == null) {
				Mvx.Trace("Start polling");
				this._cancellationSource = new CancellationTokenSource ();				
				try {
					while (!this._cancellationSource.Token.IsCancellationRequested) {
						// Retrieve data on events and sites and then wait for our configured time interval
						this._eventDataService.RefreshEvents ();
						this._siteDataService.RefreshSites ();						
						// Cancelling the token makes this delay throw OperationCanceledException,
						// which leaves the loop; the catch below swallows it, so the task from
						// StartPolling completes normally.
						await Task.Delay (TimeBetweenPollsInMilliseconds, this._cancellationSource.Token);
						Mvx.Trace("Refreshing data for cameras: " + (this.CurrentCameras != null ? "" + this.CurrentCameras.Count : "0"));
						if (this.CurrentCameras != null) {
							this._cameraDataService.RefreshCameras (this.CurrentCameras);
						}																								
					}
				} catch (OperationCanceledException) {
				}
			}
		}

		public void StopPolling ()
		{
			if (this._cancellationSource != null) {
				Mvx.Trace("Stop polling");
				this._cancellationSource.Cancel ();
				this._cancellationSource = null;
			}
		}
	}
}
