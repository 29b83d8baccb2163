// Stand-in for the ad service, not the real SDK: it keeps and prints whether the banner is shown,
// and how many interstitials were shown.
using System;

namespace AdsManagerAPI
{
    public class AdsManager
    {
        public static readonly AdsManager Instance = new AdsManager();
        public bool _banner;
        public int _interstitials;

        public void ShowBanner() => _show_banner(true);
        public void HideBanner() => _show_banner(false);
        public void ShowInterstitial() => Console.WriteLine("ad: interstitial " + ++_interstitials);

        private void _show_banner(bool _on)
        {
            _banner = _on;
            Console.WriteLine(_on ? "ad: banner shown" : "ad: banner hidden");
        }
    }
}
