// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): banners load and show nothing.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize IABBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddKeyword(string keyword) { return this; }
            public Builder SetBirthday(DateTime birthday) { return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        /// <summary>
        /// Loading and showing do nothing here; the real BannerView fetches and displays an ad.
        /// </summary>
        public void LoadAd(AdRequest request) { }
        public void Show() { }
        public void Hide() { }
    }
}
