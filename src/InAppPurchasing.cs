/*
 * Wraps Unity IAP: InitItem registers the product IDs and starts store initialization with this
 * object as listener. The store later calls back into OnInitialized, OnInitializeFailed,
 * ProcessPurchase or OnPurchaseFailed. Player messages go to the PurchasingPanel passed to
 * InitItem, using strings from Manager.instace.baseLanguage. OnPurchaseClicked needs
 * storeController, which OnInitialized sets. It starts a purchase and keeps the success callback,
 * which ProcessPurchase later invokes.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Events;
public class InAppPurchasing : MonoBehaviour, IStoreListener
{
    private PurchasingPanel purchasingPanel;
    private UnityAction getItemCall;//购买成功执行
    /// <summary>
    /// Static, so the controller from a successful initialization is shared by every instance; it
    /// stays null until OnInitialized runs.
    /// </summary>
    private static IStoreController storeController; //定义appstore的控制器

    /// <summary>
    /// 初始化产品基本信息
    /// id必须和苹果后台配置的一样
    /// </summary>
    /// <param name="purchasingPanel">用于显示提示信息的面板</param>
    /// <param name="itemIDs">内购项ID,第一个为非消耗品,其余为消耗品</param>
    public void InitItem(PurchasingPanel purchasingPanel,string[] itemIDs)
    {
        this.purchasingPanel = purchasingPanel;
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        // Index 0 is registered as non-consumable and every later ID as consumable; for example,
        // {"a","b","c"} gives one non-consumable and two consumables.
        for (sbyte i = 0; i < itemIDs.Length;i++)
        {
            if(i == 0)
            {
                builder.AddProduct(itemIDs[i], ProductType.NonConsumable);
                continue;
            }
            builder.AddProduct(itemIDs[i], ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// 初始化成功,将获取控制器和扩展
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;//把控制器赋值给上面的storeController。以便调用
        var apple = extensions.GetExtension<IAppleExtensions>();//获取苹果的扩展，IOS支付方式
        // The product passed in is not used, so every deferred purchase shows the same message.
        apple.RegisterPurchaseDeferredListener((Product item) =>
        {
            purchasingPanel.ShowMsg(Manager.instace.baseLanguage[99]);//提示：父母控制开启
        });
    }
    /// <summary>
    /// 初始化失败
    /// </summary>
    /// <param name="error"></param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Failure reasons not listed here show no message.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown://应用程序未知
                purchasingPanel.ShowMsg(Manager.instace.baseLanguage[96]);//提示
                break;
            case InitializationFailureReason.NoProductsAvailable://无可用商品
                purchasingPanel.ShowMsg(Manager.instace.baseLanguage[97]);//提示
                break;
            case InitializationFailureReason.PurchasingUnavailable://购买不可用
                purchasingPanel.ShowMsg(Manager.instace.baseLanguage[98]);//提示
                break;
        }
    }
    /// <summary>
    /// 购买失败
    /// </summary>
    /// <param name="item"></param>
    /// <param name="reason"></param>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason reason)
    {
        purchasingPanel.ShowMsg(Manager.instace.baseLanguage[94]);//支付失败，请退出重启游戏，或联系客服
    }
    /// <summary>
    /// 购买成功
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Runs the callback stored by the latest OnPurchaseClicked, whichever product e holds, and
        // sets the isPurchasing flag for every processed purchase. Returning Complete tells the
        // store that nothing is left pending.
        getItemCall();
        PlayerPrefs.SetInt("isPurchasing", 1);
        return PurchaseProcessingResult.Complete;
    }
    /// <summary>
    /// 购买按钮回调
    /// </summary>
    /// <param name="productId">要购买的内购项ID</param>
    /// <param name="call">成功回调</param>
    public void OnPurchaseClicked(string productId, UnityAction call)
    {
        // With no network the purchase is not started and the previously stored callback stays in
        // place.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            purchasingPanel.ShowMsg(Manager.instace.baseLanguage[95]);//网络连接断开
            return;
        }
        storeController.InitiatePurchase(productId);
        getItemCall = call;
    }
}
