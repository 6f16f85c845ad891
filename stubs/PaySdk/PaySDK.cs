// Stand-in for the cn.paysdk.unity payment SDK (Alipay/WeChat): every order is answered on a later
// frame, unpaid (cancelled) unless a test has set Stubs.Billing.answerPaid.
namespace cn.paysdk.unity
{
    /// <summary>
    /// payWithOrder ignores the order and channel, makes no real payment, and calls both handler
    /// methods together on a later frame.
    /// </summary>
    public enum PaySDKChannel { ALIPAY, WECHAT }

    public enum PaySDKStatus { SUCCESS, CANCEL, NET_ERROR }

    public interface PaySDKHandler
    {
        bool onWillPay(string ticketId);
        void onPayEnd(PaySDKStatus status, string ticketId, long errorCode, string errorDes);
    }

    public class PaySDKOrder
    {
        public string orderId;
        public long amount;
        public string subject;
        public string body;
        public string des;
        public string metadata;
    }

    public class PaySDK : UnityEngine.MonoBehaviour
    {
        static int lastTicket;

        public static void payWithOrder(PaySDKOrder order, PaySDKChannel channel, PaySDKHandler handler)
        {
            string ticketId = "ticket" + (++lastTicket);
            PaySDKStatus status = Stubs.Billing.answerPaid ? PaySDKStatus.SUCCESS : PaySDKStatus.CANCEL;
            Stubs.Runtime.Later(1, () =>
            {
                handler.onWillPay(ticketId);
                handler.onPayEnd(status, ticketId, 0, "");
            });
        }
    }
}
