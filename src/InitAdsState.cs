/*
 * Requests a bottom SmartBanner ad and moves straight to the next state without waiting for the ad
 * to load.
 */
using UnityEngine;

public class InitAdsState : Ex.GameState
{
    #region Variable

    private string adUnitId = "YOUR_AD_UNIT_ID";

    #endregion

    #region API

    public override void OnStateActive()
    {
        var bannerView = new GoogleMobileAds.Api.BannerView(this.adUnitId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);

        var adRequest = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        bannerView.LoadAd(adRequest);

        this.ParentState.ActiveNextState();
    }

    #endregion
}
