using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The game's wrapper of the ad plugin: one banner at the bottom of the screen and one
/// interstitial between games.
/// </summary>
public class GoogleMobileAdsScript : MonoBehaviour
{
	public string bannerAdUnitId;
	public string interstitialAdUnitId;
	public BannerView bannerView;
	public InterstitialAd interstitial;

	public void CreateBanner()
	{
		bannerView = new BannerView(bannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
	}

	/// <summary>
	/// Loads a fresh request into the banner and shows it, or hides it on false.
	/// </summary>
	public void UpdateBanner(bool show)
	{
		if(show) {
			bannerView.LoadAd(new AdRequest.Builder().Build());
			bannerView.Show();
		}
		else
			bannerView.Hide();
	}

	public void CreateInterstitial()
	{
		interstitial = new InterstitialAd(interstitialAdUnitId);
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	public void LaunchInterstitial()
	{
		if(interstitial.IsLoaded())
			interstitial.Show();
	}
}
