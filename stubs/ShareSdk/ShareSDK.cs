// Stand-in for ShareSDK (cn.sharesdk.unity3d): showing the platform list shares at once and reports
// on a later frame, Success when the content's image file exists, else Fail.
using System.Collections;

namespace cn.sharesdk.unity3d
{
    public enum ResponseState { Success, Fail }

    public enum PlatformType { Unknown }

    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

    public class ShareContent
    {
        internal string imagePath;

        public void SetImagePath(string path)
        {
            imagePath = path;
        }

        public void SetShareType(int type)
        {
        }
    }

    public class ShareSDK : UnityEngine.MonoBehaviour
    {
        public EventHandler shareHandler;

        int lastReqID;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            int reqID = ++lastReqID;
            string imagePath = content.imagePath;
            Stubs.Runtime.Later(1, () =>
            {
                if (!this || shareHandler == null) return;
                bool shared = imagePath != null && System.IO.File.Exists(imagePath);
                shareHandler(reqID, shared ? ResponseState.Success : ResponseState.Fail, PlatformType.Unknown, new Hashtable());
            });
            return reqID;
        }
    }
}
