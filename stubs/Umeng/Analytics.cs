// Stand-in for the Umeng analytics SDK (Umeng.Analytics, Umeng.GA): it records the calls it gets in
// Analytics.calls, for tests, and does nothing more.
using System.Collections.Generic;
using System.Globalization;

namespace Umeng
{
    public class Analytics
    {
        /// <summary>
        /// For tests (emptied by Stubs.Runtime.Reset): one line a call, in order, numbers in invariant culture, e.g.
        /// "StartWithAppKeyAndChannelId YOUR_UMENG_APP_KEY_1 AppStore" or "Pay 6 1 1000".
        /// </summary>
        public static readonly List<string> calls = new List<string>();

        static Analytics()
        {
            Stubs.Runtime.Resetting += calls.Clear;
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            calls.Add("StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }
    }

    public class GA : Analytics
    {
        public enum PaySource { AppStore = 1 }

        public static void Pay(double cash, PaySource source, double coin)
        {
            Pay(cash, (int)source, coin);
        }

        public static void Pay(double cash, int source, double coin)
        {
            calls.Add(string.Format(CultureInfo.InvariantCulture, "Pay {0} {1} {2}", cash, source, coin));
        }
    }
}
