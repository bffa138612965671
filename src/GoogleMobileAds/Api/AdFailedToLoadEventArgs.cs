/*
 * Carries an error message for an ad that failed to load.
 */
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs :  System.EventArgs
	{

		public AdFailedToLoadEventArgs ()
		{
		}

		public string Message { get; set; }
	}
}
