/*
 * Builds a payment order from a whole-unit price and submits it to the PaySDK payment library,
 * then reacts to the result the SDK reports through the handler methods on this object.
 * CreateOrder must run before Pay, because Pay submits the stored order. The stored action runs
 * only on success; cancel, network errors and other results show a localized message on the
 * purchasing panel.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using cn.paysdk.unity;

public class MobPay : MonoBehaviour, PaySDKHandler
{
    public PurchasingPanel purchasingPanel;

    private Action paySuccess;


    private PaySDKOrder order;

    public void CreateOrder(int price,string subject,string body,string des,string metadata,Action action)
    {
        paySuccess = null;
        order = null;


        order = new PaySDKOrder();
        // The order id is the current local time as a file-time tick count, so ids from separate
        // calls differ.
        order.orderId = DateTime.Now.ToFileTime().ToString();
        // The amount is sent in hundredths, so a price of 6 becomes 600.
        order.amount = price * 100;
        order.subject = subject;
        order.body = body;
        order.des = des;
        order.metadata = metadata;

        paySuccess = action;
    }

    public void Pay(PaySDKChannel paySDKChannel)
    {
        // Passing this object as the handler routes the result back to onPayEnd.
        PaySDK.payWithOrder(order, paySDKChannel, this);
    }

    public void onPayEnd(PaySDKStatus status, string ticketId, long errorCode, string errorDes)
    {
        if (status == PaySDKStatus.CANCEL)
        {
            purchasingPanel.ShowMsg(Manager.instace.baseLanguage[94]);
        }
        else if(status == PaySDKStatus.SUCCESS)
        {
            paySuccess();
            PlayerPrefs.SetInt("isPurchasing",1);
        }else if (status == PaySDKStatus.NET_ERROR)
        {
            purchasingPanel.ShowMsg(Manager.instace.baseLanguage[94] + ":" + errorDes);
        }
        else
        {
            purchasingPanel.ShowMsg(Manager.instace.baseLanguage[96] + ":" + errorDes);
        }
    }

    public bool onWillPay(string ticketId)
    {
        return false;
    }

}
