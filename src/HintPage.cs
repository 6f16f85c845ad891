/*
 * Shows a short popup that scales in and fills itself for one of three states: a gem and gold
 * reward, or one of two error messages taken from Manager.instace.baseLanguage. It scales out and
 * hides itself three seconds later. Child components are looked up on the first SetInfo call and
 * cached. Each later call kills the running tween and restarts the close timer, so SetInfo can be
 * called again at any time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class HintPage : MonoBehaviour
{
    private Text errorText;
    private Text titleText;
    private Text gemValueText;
    private Text goldValueText;
    private GameObject gem;
    private GameObject gold;
    public void SetInfo(sbyte state,int gemValue = 0,int goldValue = 0)
    {
        // The lookup runs only while errorText is unset, so the children are found once and
        // reused; it needs the child names to match exactly.
        if (errorText == null)//获取组件
        {
            errorText = transform.Find("errorText").GetComponent<Text>();
            titleText = transform.Find("titleText").GetComponent<Text>();
            gem = transform.Find("gem").gameObject;
            gold = transform.Find("gold").gameObject;
            gemValueText = gem.transform.Find("gemvalue").GetComponent<Text>();
            goldValueText = gold.transform.Find("goldvalue").GetComponent<Text>();
        }

        // Killing the running tween first stops a half-finished close animation from shrinking the
        // popup again after it restarts from zero scale.
        transform.DOKill();

        transform.localScale = Vector3.zero;
        transform.gameObject.SetActive(true);
        // A state other than 0, 1 or 2 changes no text, so the popup shows whatever the previous
        // call left.
        switch (state)
        {
            case 0://显示奖励
                titleText.text = Manager.instace.baseLanguage[112];
                titleText.gameObject.SetActive(true);
                errorText.gameObject.SetActive(false);
                gemValueText.text = gemValue.ToString();
                goldValueText.text = goldValue.ToString();
                gem.SetActive(true);
                // The gem line always shows for a reward, but gold only when goldValue is not
                // zero; for example, SetInfo(0, 50) shows gems only.
                if (goldValue == 0) {
                    gold.SetActive(false);
                }
                else {
                    gold.SetActive(true);
                }
                    break;
            case 1://无次数了
                titleText.gameObject.SetActive(false);
                errorText.text = Manager.instace.baseLanguage[113];
                errorText.gameObject.SetActive(true);
                gem.SetActive(false);
                gold.SetActive(false);
                break;
            case 2://无怪物了
                titleText.gameObject.SetActive(false);
                errorText.text = Manager.instace.baseLanguage[114];
                errorText.gameObject.SetActive(true);
                gem.SetActive(false);
                gold.SetActive(false);
                break;
        }

        transform.DOScale(1f, 0.2f).SetEase(Ease.OutQuad);

        // Cancelling the pending Close means every call gets the full three seconds instead of
        // closing on an earlier timer.
        CancelInvoke("Close");
        Invoke("Close",3f);//3秒后关闭
    }

    /// <summary>
    /// Deactivates the object only when the 0.2-second shrink completes, so the popup stays visible
    /// while it scales down.
    /// </summary>
    private void Close()
    {
        transform.DOScale(0f, 0.2f).SetEase(Ease.OutQuad).onComplete = delegate
        {
            gameObject.SetActive(false);
        };
    }
}
