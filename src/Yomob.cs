using UnityEngine;
using System.Collections;

/// <summary>
/// Wraps TGSDK video and banner ads. adsType records which reward to grant when a video completes.
/// </summary>
public class Yomob : MonoBehaviour
{
    public enum AdsType
    {
        Outline,
        Mxb,
        Gem
    }
    public AdsType adsType;
    string appID = "YOUR_TGSDK_APP_ID";
    string outlineID = "YOUR_OUTLINE_AD_ID";
    string mxbID = "YOUR_MXB_AD_ID";
    string gemID = "YOUR_GEM_AD_ID";
    string bannerID = "YOUR_BANNER_AD_ID";

    public bool adsLoadSuccess = false;

    /// <summary>
    /// Resets the load flag so the next load callback notifies the outline panel again. Then it
    /// initialises the SDK, preloads ads and starts the banner timer if none is pending.
    /// </summary>
    void Init()
    {
        //初始化广告开关
        adsLoadSuccess = false;
        //初始化SDK
        Together.TGSDK.Initialize(appID, GetComponent<UM>().curChannelID);
        //预加载广告
        Together.TGSDK.PreloadAd();
        // The banner spans the screen width minus 200, with a height of 0.15625 times that width.
        // Example: a 1080-wide screen gives 880 × 137.5.
        Together.TGSDK.SetBannerConfig(bannerID, "TGBannerNormal", 100, 0, Screen.width - 200, 0.15625f * (Screen.width - 200), 30);
        if (!bannerShowRun) StartCoroutine(BannerSetTime());
    }
    private void Start()
    {
        Init();
        OutlinePanel outlinePanel = Manager.instace.transform.Find("outlinePanel").GetComponent<OutlinePanel>();

        #region 视频广告

        //预加载广告成功回调
        Together.TGSDK.PreloadAdSuccessCallback = (ret) =>
        {
        };
        //预加载广告失败回调
        Together.TGSDK.PreloadAdFailedCallback = (error) =>
        {
            outlinePanel.AdLoadFailed();
        };      
        //广告加载成功回调
        Together.TGSDK.VideoAdLoadedCallback = ret =>
        {
            // The outline panel hears only the first load after Init, and only while it is open
            // (its Awake has run). The gem panel state refreshes on every load.
            if(!adsLoadSuccess)
            {
                adsLoadSuccess = true;
                if (outlinePanel.gameObject.activeSelf) outlinePanel.AdLoadSucceed();
            }
            Manager.instace.gemPanel.SetAdsState();
        };
        //广告播放成功回调
        Together.TGSDK.AdShowSuccessCallback = ret =>
        {
        };
        //广告播放失败回调
        Together.TGSDK.AdShowFailedCallback = error =>
        {
        };
        //广告播放完成的回调
        Together.TGSDK.AdCompleteCallback = ret =>
        {
            // The reward follows adsType, as last set by ShowAds or BackGame.
            switch (adsType)
            {
                case AdsType.Outline:
                Manager.instace.transform.Find("outlinePanel").GetComponent<OutlinePanel>().AdsReward();
                break;
                case AdsType.Gem:
                Manager.instace.gemPanel.AdsGemReward();
                break;
                case AdsType.Mxb:
                Manager.instace.gemPanel.MxbAdsReward();
                break;
            }
        };
        //广告关闭的回调
        Together.TGSDK.AdCloseCallback = ret =>
        {
        };
        //广告点击跳转的回调
        Together.TGSDK.AdClickCallback = ret =>
        {
        };
        //广告发放奖励的回调
        Together.TGSDK.AdRewardSuccessCallback = ret =>
        {
        };
        //广告发放奖励失败的回调
        Together.TGSDK.AdRewardFailedCallback = ret =>
        {
        };
        #endregion

        #region 条幅广告
        Together.TGSDK.BannerLoadedCallback = (scene, ret) =>
        {
            // bannerShow is set only once the SDK reports the banner loaded. A tap then closes it.
            bannerShow = true;
        };
        Together.TGSDK.BannerFailedCallback = (scene, ret, error) =>
        {
            // On a banner failure, a new 10 minute wait begins.
            StartCoroutine(BannerSetTime());
        };
        Together.TGSDK.BannerCloseCallback = (scene, ret) =>
        {
            bannerShow = false;
            // Clearing both flags lets the next tap start a new timer.
            bannerShowRun = false;
        };

        #endregion
    }

    public void ShowAds(AdsType adsType)
    {
        this.adsType = adsType;
        // Any type not handled below falls back to the outline ad id.
        string id = outlineID;
        switch (adsType)
        {
            case AdsType.Outline:
            id = outlineID;
            break;
            case AdsType.Gem:
            id = gemID;
            break;
            case AdsType.Mxb:
            id = mxbID;
            break;
        }
        // ShowAd is skipped when no ad is ready, so no completion callback and no reward follow.
        if(Together.TGSDK.CouldShowAd(id))
        {
            Together.TGSDK.ShowAd(id);
        }
    }

    public bool CouldShowAds(AdsType adsType)
    {
        string id = outlineID;
        switch (adsType)
        {
            case AdsType.Outline:
            id = outlineID;
            break;
            case AdsType.Gem:
            id = gemID;
            break;
            case AdsType.Mxb:
            id = mxbID;
            break;
        }
        if(Together.TGSDK.CouldShowAd(id))
        {
            return true;
        }
        return false;
    }

    public void BackGame()
    {
        // Returning to the game resets the pending reward type to Outline. Init runs again if no
        // outline ad is ready.
        adsType = AdsType.Outline;
        if(Together.TGSDK.CouldShowAd(outlineID))
        {
            Manager.instace.transform.Find("outlinePanel").GetComponent<OutlinePanel>().AdLoadSucceed();
        }
        else
        {
            Init();
        }
    }

    public bool bannerShow = false;
    public bool bannerShowRun = false;

    public IEnumerator BannerSetTime()
    {
        // Set at the start and cleared by the banner close callback, or below when no banner is
        // ready, so taps and Init cannot start a second timer while one is pending.
        bannerShowRun = true;
        yield return new WaitForSeconds(10 * 60);
        if(Together.TGSDK.CouldShowAd(bannerID))
        {
            Together.TGSDK.ShowAd(bannerID);
        }
        else
        {
            // No banner to show, so no close will come: the next tap starts a new timer.
            bannerShowRun = false;
        }
    }

    public void CloseBanner()
    {
        Together.TGSDK.CloseBanner(bannerID);
    }
}
