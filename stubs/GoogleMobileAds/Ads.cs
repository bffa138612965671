// Stand-in for the Google Mobile Ads plugin: ads are a service that is not rebuilt here. There is
// no network; each class keeps what it was asked so a run or a test can read it.

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top, Bottom }

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		public readonly string AdUnitId;
		public readonly AdPosition Position;
		public int LoadCount;
		public bool IsShown;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			AdUnitId = adUnitId;
			Position = position;
		}

		public void LoadAd(AdRequest request) { LoadCount++; }
		public void Show() { IsShown = true; }
		public void Hide() { IsShown = false; }
	}

	public class InterstitialAd
	{
		/// <summary>How many interstitials have been shown since the count was last set to 0.</summary>
		public static int ShownCount;
		public readonly string AdUnitId;
		private bool loaded;

		public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

		public void LoadAd(AdRequest request) { loaded = true; }
		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if(loaded) ShownCount++;
			loaded = false;
		}
	}
}
