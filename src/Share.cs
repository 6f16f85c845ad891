/*
 * Shares a screenshot through ShareSDK. Awake finds the SDK component on the object tagged SDK and
 * registers the result handler. ShareContent captures the screen and opens the platform list for
 * the saved image. A successful response calls ShareReward on a SetPanel on this same object, so
 * that component must sit beside this one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Share : MonoBehaviour {

    private cn.sharesdk.unity3d.ShareSDK shareSDK;

    private void Awake() {
        shareSDK = GameObject.FindGameObjectWithTag("SDK").GetComponent<cn.sharesdk.unity3d.ShareSDK>();
        shareSDK.shareHandler = ShareResultHandler;
    }

    /// <summary>
    /// 截屏分享
    /// </summary>
    public IEnumerator ShareContent() {
        ScreenCapture.CaptureScreenshot(Application.productName + ".png");
        // Yields to the end of frame so the capture requested above is taken before the image path
        // is handed to the share dialog.
        yield return new WaitForEndOfFrame();

        string destination = System.IO.Path.Combine(Application.persistentDataPath, Application.productName + ".png");

        cn.sharesdk.unity3d.ShareContent content = new cn.sharesdk.unity3d.ShareContent();
        content.SetImagePath(destination);
        content.SetShareType(2);
        shareSDK.ShowPlatformList(null, content, 100, 100);
    }

    /// <summary>
    /// Handles the share result.
    /// </summary>
    /// <param name="result">Result.</param>
    private void ShareResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result) {
        // Only Success grants the reward; every other state is ignored.
        if (state == cn.sharesdk.unity3d.ResponseState.Success) {
            GetComponent<SetPanel>().ShareReward();
        }
    }
}
