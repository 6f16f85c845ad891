/*
 * Shows the reward popup and computes reward amounts. Awake caches the popup's parts and finds
 * Rain and Buff under the first Canvas it finds, and Fruit drives all of these. ReceiveInfo fills
 * the dialog and pops it open, and CloseRewardBg shrinks and hides it. The two reward methods
 * scale a rate by rewardTime and apply a floor.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class GameReward : MonoBehaviour
{
    #region Buff属性
    // 高级收益时限
    public const float buffTime = 120f;
    #endregion
    #region 奖励属性
    // 奖励持续时间
    private const int rewardTime = 60;
    // 获取宝石的概率
    public const int gemReward = 10;
    #endregion
    RectTransform rewardBg;
    Text titleText;
    Text rewardText;
    Text confirmText;
    Button confirmBtn;
    Image rewardImage;
    // 下雨
    public Rain rain;
    // 图片精灵
    public Sprite[] sprites;
    public Buff buff;
    private void Awake()
    {
        rewardBg = transform.Find("rewardBg").GetComponent<RectTransform>();
        titleText = rewardBg.Find("titleText").GetComponent<Text>();
        rewardText = rewardBg.Find("rewardText").GetComponent<Text>();
        confirmBtn = rewardBg.Find("confirmBtn").GetComponent<Button>();
        confirmText = confirmBtn.transform.Find("Text").GetComponent<Text>();
        rewardImage = rewardBg.Find("rewardImage").GetComponent<Image>();
        confirmBtn.onClick.AddListener(CloseRewardBg);

        rain = FindObjectOfType<Canvas>().transform.Find("rain").GetComponent<Rain>();
        // Fruit uses entries 7 and 8 of this table for its currency rewards.
        sprites = new Sprite[9];
        sprites[0] = Resources.Load("Texture/力量宝石", typeof(Sprite)) as Sprite;
        sprites[1] = Resources.Load("Texture/心灵宝石", typeof(Sprite)) as Sprite;
        sprites[2] = Resources.Load("Texture/现实宝石", typeof(Sprite)) as Sprite;
        sprites[3] = Resources.Load("Texture/灵魂宝石", typeof(Sprite)) as Sprite;
        sprites[4] = Resources.Load("Texture/时间宝石", typeof(Sprite)) as Sprite;
        sprites[5] = Resources.Load("Texture/空间宝石", typeof(Sprite)) as Sprite;
        sprites[6] = Resources.Load("Texture/金币", typeof(Sprite)) as Sprite;
        sprites[7] = Resources.Load("Texture/宝石", typeof(Sprite)) as Sprite;
        sprites[8] = Resources.Load("Texture/游戏币", typeof(Sprite)) as Sprite;
        buff = FindObjectOfType<Canvas>().transform.Find("buff").GetComponent<Buff>();
    }
    // 接收奖励信息
    public void ReceiveInfo(int indexSprite, long rewardCount)
    {
        titleText.text = Manager.instace.baseLanguage[58];
        confirmText.text = Manager.instace.baseLanguage[16];
        rewardImage.sprite = sprites[indexSprite];
        rewardImage.SetNativeSize();
        rewardText.text = "x " + Manager.instace.NumShow(rewardCount.ToString());
        rewardBg.gameObject.SetActive(true);
        // Starting from zero scale makes DOScale grow the dialog to full size over 0.15 s.
        rewardBg.localScale = Vector3.zero;
        rewardBg.DOScale(1f, .15f);
    }
    // 奖励宝石
    public long CrystalReward(int produceRate)
    {
        // rewardTime is 60, so produceRate 1 gives 60, which is raised to the floor of 100, while
        // produceRate 5 gives 300.
        int ms = produceRate * rewardTime;
        if (ms < 100)
        {
            return 100;
        }
        return ms;
    }
    // 奖励梦想币
    public long GoldReward()
    {
        // 梦想币 = 人均金币产量 * 持续时间
        long ms = 0;
        // Sums PanelAtk over every soldier item and then multiplies by 60; for example, a total of
        // 12 gives 720, which is raised to 1000.
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            ms += Manager.instace.soldierInfoItemList[i].PanelAtk;
        }
        ms *= rewardTime;
        // 数量
        if (ms < 0)
        {
            // A negative product is taken as having wrapped past the long range, so it is replaced
            // by LIM.longMax.
            ms = LIM.longMax;
        }
        else if (ms < 1000)
        {
            return 1000;
        }
        return ms;
    }
    public void CloseRewardBg()
    {
        // Returns when the popup is already hidden, so no shrink tween starts on an inactive
        // panel; otherwise the popup is deactivated only after the shrink completes.
        if (!rewardBg.gameObject.activeSelf)
        {
            return;
        }
        rewardBg.DOScale(0f, .15f).onComplete = () =>
        {
            rewardBg.gameObject.SetActive(false);
        };
    }
}
