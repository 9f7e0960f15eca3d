using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleAds : MonoBehaviour
{
    public static GoogleAds instance;

    private BannerView _bannerView;

    public void Awake()
    {
        instance = this;
    }

    public void ShowLoadingBanner()
    {
        if (GplayManager.instance.authenticated)
        {
            if (_bannerView == null)
                CreateBanner();
            if (_bannerView != null)
                _bannerView.Show();
        }
    }

    public void HideLoadingBanner()
    {
        if (_bannerView != null)
        {
            _bannerView.Hide();
            CreateBanner();
        }
    }

    private void CreateBanner()
    {
    #if UNITY_ANDROID
            string adUnitId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
    #elif UNITY_IPHONE
            string adUnitId = "unexpected_platform";
    #else
            string adUnitId = "unexpected_platform";
    #endif

        if (adUnitId != "unexpected_platform")
        {
            if (_bannerView == null)
                _bannerView = new BannerView(adUnitId, AdSize.IABBanner, AdPosition.Bottom);

            // Load a banner ad.
            AdRequest request = new AdRequest.Builder()
                    .AddKeyword("mobile")
                    .AddKeyword("game")
                    .AddKeyword("video")
                    .SetBirthday(new System.DateTime(1995, 1, 1))
                    .TagForChildDirectedTreatment(true)
                    .Build();
            _bannerView.LoadAd(request);
        }
    }
}
