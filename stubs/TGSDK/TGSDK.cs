// Stand-in for the Yomob TGSDK ads SDK (Together.TGSDK): video ads load on a later frame after
// PreloadAd; showing a loaded one reports shown, completed and closed on the next frames, and the
// next video then loads by itself. A configured banner reports loaded (on configuring and on
// ShowAd of its id) and closed, each on a later frame.
using System;
using System.Collections.Generic;

namespace Together
{
    public static class TGSDK
    {
        public static Action<string> PreloadAdSuccessCallback;
        public static Action<string> PreloadAdFailedCallback;
        public static Action<string> VideoAdLoadedCallback;
        public static Action<string> AdShowSuccessCallback;
        public static Action<string> AdShowFailedCallback;
        public static Action<string> AdCompleteCallback;
        public static Action<string> AdCloseCallback;
        public static Action<string> AdClickCallback;
        public static Action<string> AdRewardSuccessCallback;
        public static Action<string> AdRewardFailedCallback;
        public static Action<string, string> BannerLoadedCallback;
        public static Action<string, string> BannerCloseCallback;
        public static Action<string, string, string> BannerFailedCallback;

        // A video ad is ready; any video scene id can show it.
        static bool videoLoaded;
        static readonly HashSet<string> banners = new HashSet<string>();

        static TGSDK()
        {
            Stubs.Runtime.Resetting += () =>
            {
                videoLoaded = false;
                banners.Clear();
            };
        }

        public static void Initialize(string appid, string channelid)
        {
        }

        public static void PreloadAd()
        {
            Stubs.Runtime.Later(1, () =>
            {
                PreloadAdSuccessCallback?.Invoke("");
                LoadVideo();
            });
        }

        static void LoadVideo()
        {
            videoLoaded = true;
            VideoAdLoadedCallback?.Invoke("");
        }

        public static void SetBannerConfig(string scene, string type, float x, float y, float width, float height, int interval)
        {
            banners.Add(scene);
            Stubs.Runtime.Later(1, () => BannerLoadedCallback?.Invoke(scene, ""));
        }

        public static bool CouldShowAd(string scene)
        {
            return banners.Contains(scene) || videoLoaded;
        }

        public static void ShowAd(string scene)
        {
            if (banners.Contains(scene))
            {
                Stubs.Runtime.Later(1, () => BannerLoadedCallback?.Invoke(scene, ""));
                return;
            }
            if (!videoLoaded) return;
            videoLoaded = false;
            Stubs.Runtime.Later(1, () => AdShowSuccessCallback?.Invoke(scene));
            Stubs.Runtime.Later(2, () => AdCompleteCallback?.Invoke(scene));
            Stubs.Runtime.Later(3, () => AdCloseCallback?.Invoke(scene));
            Stubs.Runtime.Later(4, LoadVideo);
        }

        public static void CloseBanner(string scene)
        {
            Stubs.Runtime.Later(1, () => BannerCloseCallback?.Invoke(scene, ""));
        }
    }
}
