/*
 * Starts analytics once per app run with a channel ID and key chosen from the channel setting, and
 * keeps that object alive across scene loads.
 */
using UnityEngine;
using Umeng;

public class UM : MonoBehaviour
{
    private static UM instance = null;

    public Channel channel;

    public string curChannelID = null;

    string[] channelID = new string[] { "AppStore", "TapTap", "GooglePlay", "Aplus", "OV", "Ali" };
    string[] umengKey = new string[] { "YOUR_UMENG_APP_KEY_1", "YOUR_UMENG_APP_KEY_2" };

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later copy is destroyed before it can start analytics again.
            Destroy(gameObject);
            return;
        }
        curChannelID = channelID[(sbyte)channel];
        // Channel 0 uses the first key and every other channel uses the second.
        Analytics.StartWithAppKeyAndChannelId((int)channel == 0 ? umengKey[0] : umengKey[1], curChannelID);
    }
}
