/*
 * Runs a paid fruit-machine spin: a highlight steps around 20 reward cells, slows over the last
 * laps and stops on a cell drawn in advance by weighted chance, then grants that cell's reward.
 * OnEnable caches sprites, cells, lights and buttons once and restarts the flashing lights.
 * OnGoClick charges the price, picks the target and lap count and arms the spin, then Update moves
 * the highlight whenever its gap elapses. GetReward hands buffs, currency, rain and the reward
 * popup to GameReward. isStart blocks new spins until ShowCloseBtn clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fruit : MonoBehaviour
{
    Button go;
    Sprite[] imageSprits = new Sprite[2];
    /// <summary>
    /// Update puts index 0 on the cell under the highlight and index 1 back on the cell it just
    /// left.
    /// </summary>
    Sprite[] rewardBgSprites = new Sprite[2];
    Button closeBtn;
    List<Image> lightImages = new List<Image>();
    Transform lights;
    bool run;
    /// <summary>
    /// The spin uses the fixed length 20 both to wrap and to size the slow-down step, so every slot
    /// must hold a cell.
    /// </summary>
    Image[] rewardBgs = new Image[20];
    Image lastSelectedImage;
    /// <summary>
    /// These are percent weights per cell that sum to 100, so one draw from 0 to 99 always lands on
    /// a cell; for example, cell 1 wins draws 2 through 11, a 10% chance.
    /// </summary>
    int[] prob = { 2, 10, 6, 6, 6, 6, 4, 5, 5, 5, 5, 9, 4, 4, 4, 4, 9, 2, 2, 2 };
    GameReward gameReward;
    long rewardCount;
    bool isStart;
    int rewardIndex;
    // 初始间隔时间
    private const float gapTime = .02f;
    // 间隔时间
    float gap;
    float timer;
    int index;
    int round;
    // 间隔增量最大时间
    private const float gapTimeMax = .2f;
    float gapTimeAdd;
    private void OnEnable()
    {
        // go is null only before the first enable, so lookups and listener wiring run once and are
        // not doubled when the panel is re-enabled.
        if (go == null)
        {
            // 加载 精灵资源
            imageSprits[0] = Resources.Load("Texture/水果机4", typeof(Sprite)) as Sprite;
            imageSprits[1] = Resources.Load("Texture/水果机5", typeof(Sprite)) as Sprite;
            rewardBgSprites[0] = Resources.Load("Texture/水果机7", typeof(Sprite)) as Sprite;
            rewardBgSprites[1] = Resources.Load("Texture/水果机6", typeof(Sprite)) as Sprite;

            // 获取开始按钮
            go = transform.Find("go").GetComponent<Button>();
            // 给开始按钮添加点击事件
            go.onClick.AddListener(OnGoClick);
            // 获取灯
            lights = transform.Find("light");
            // 灯 添加 Image 组件
            for (sbyte r = 0; r < lights.childCount; r++)
            {
                lightImages.Add(lights.GetChild(r).GetComponent<Image>());
            }
            // 获取奖励背景
            for (sbyte r = 0; r < transform.childCount - 2; r++)
            {
                // Every child except the last two becomes a cell, in sibling order, which is the
                // order the highlight follows.
                rewardBgs[r] = transform.GetChild(r).GetComponent<Image>();
            }
            gameReward = transform.parent.GetComponent<GameReward>();
            rewardCount = 0L;
            // 获取关闭按钮
            closeBtn = transform.parent.Find("closeBtn").GetComponent<Button>();
            // Hides this panel, closes any open reward popup and hides the parent GameReward
            // object; the guard skips all of it when this panel is already hidden.
            closeBtn.onClick.AddListener(() =>
            {
                if (!gameObject.activeSelf)
                {
                    return;
                }
                gameObject.SetActive(false);
                gameReward.CloseRewardBg();
                gameReward.gameObject.SetActive(false);
            });
        }
        // 切换图片
        for (sbyte r = 0; r < lightImages.Count; r++)
        {
            // Even and odd lights start on opposite sprites and each gets its own endless swap
            // coroutine, so neighbours flash alternately; Unity stops these coroutines when the
            // object is deactivated, so each enable starts a fresh set.
            if (r % 2 == 0)
            {
                lightImages[r].sprite = imageSprits[1];
                StartCoroutine(SwitchSprite(lightImages[r], 0));
            }
            else
            {
                lightImages[r].sprite = imageSprits[0];
                StartCoroutine(SwitchSprite(lightImages[r], 1));
            }
            lightImages[r].SetNativeSize();
        }
    }
    // 灯光 切换图片
    IEnumerator SwitchSprite(Image image, int index)
    {
        // 等待 0.5 s
        yield return new WaitForSeconds(.5f);
        // After half a second it shows the sprite at index, then restarts itself with the other
        // index.
        image.sprite = imageSprits[index];
        image.SetNativeSize();
        // 切换相反
        StartCoroutine(SwitchSprite(image, index == 0 ? 1 : 0));
    }
    // 开始按钮 点击
    private void OnGoClick()
    {
        // If a spin is in progress or there is too little Mxb for fruitPrice, the click is ignored
        // without charging.
        if (isStart || Manager.instace.gemPanel.Mxb < GemPanel.fruitPrice)
        {
            return;
        }
        // 之后的世界需 10 梦想币
        Manager.instace.gemPanel.Mxb -= GemPanel.fruitPrice;
        closeBtn.gameObject.SetActive(false);
        gameReward.CloseRewardBg();
        // After the first spin, the previous stop cell goes back to the normal sprite. On the
        // first spin, cell 0 is highlighted as the start point.
        if (lastSelectedImage != null)
        {
            lastSelectedImage.sprite = rewardBgSprites[1];
        }
        else
        {
            lastSelectedImage = rewardBgs[0];
            lastSelectedImage.sprite = rewardBgSprites[0];
        }
        index = 0;
        timer = 0f;
        gap = gapTime;
        isStart = true;
        run = true;
        // 生成 2 - 4 轮
        round = Random.Range(2, 5);
        // 生成 0 - 100 的随机数 来获取奖励对应索引
        rewardIndex = -1;
        // 生成一个 随机数
        int r = Random.Range(0, 100);
        // 记录之前的概率
        int offset = 0;
        // round is 2, 3 or 4 and r is 0 to 99, since integer Random.Range excludes its top. The
        // loop walks the running total of weights until r falls under it; for example, r = 15
        // meets totals 2, 12, 18, so rewardIndex is 2.
        for (sbyte i = 0; i < prob.Length; i++)
        {
            offset += prob[i];
            // 如果 随机数 小 则获得奖励
            if (r < offset)
            {
                rewardIndex = i;
                break;
            }
        }
        // Spreads the 0.18 s rise over the steps of the last two laps; for example, rewardIndex 5
        // adds 0.18 / 25 = 0.0072 s per step.
        gapTimeAdd = (gapTimeMax - gapTime) / (rewardIndex + rewardBgs.Length);
    }
    // 轮数结束 停止 切换图片
    private void Update()
    {
        if (!run)
        {
            return;
        }
        // 计时器
        timer += Time.deltaTime;
        // 如果计时器 小于 间隔时间 则返回
        if (timer < gap)
        {
            return;
        }
        // The index advances before drawing, so the first step lights cell 1. Passing cell 19
        // wraps to 0 and counts down a lap. round reaches 1 at the start of the second-to-last
        // lap, and the slow-down covers that lap plus the final partial one.
        index++;
        if (index == rewardBgs.Length)
        {
            index = 0;
            round--;
        }
        // 设置图片
        rewardBgs[index].sprite = rewardBgSprites[0];
        // 更新 上一次的图片
        lastSelectedImage.sprite = rewardBgSprites[1];
        // 下次就是上一次的图片
        lastSelectedImage = rewardBgs[index];
        timer = 0f;
        // 转完两圈
        if (round <= 1)
        {
            // Each step of the last laps waits longer, reaching gapTimeMax on the target cell.
            gap += gapTimeAdd;
            // 到达奖励位置
            if (round == 0 && index == rewardIndex)
            {
                // A stop needs both the last lap and the target cell, so earlier laps pass over
                // the target. Clearing run before GetReward stops further steps.
                run = false;
                GetReward();
            }
        }
    }
    #region  奖励
    // 展示关闭按钮
    IEnumerator ShowCloseBtn(float time)
    {
        yield return new WaitForSeconds(time);
        closeBtn.gameObject.SetActive(true);
        isStart = false;
    }
    IEnumerator RainTween(Sprite sprite)
    {
        yield return new WaitForSeconds(.5f);
        gameReward.rain.SetImage(sprite);
    }
    IEnumerator ShowRewardPanel(int index)
    {
        yield return new WaitForSeconds(2.5f);
        gameReward.ReceiveInfo(index, rewardCount);
    }
    private void GetReward()
    {
        // Buff cells call SetBuffInfo with a kind number, a multiple of buffTime and the cell's
        // world position, and show the close button after 1 s. Cells 1, 6, 11 and 16 instead add
        // currency, start the rain at 0.5 s, the popup at 2.5 s and the close button at 3.5 s. The
        // rain lasts 2 s, so it ends as the popup opens.
        switch (rewardIndex)
        {
            case 0:
                gameReward.buff.SetBuffInfo(2, GameReward.buffTime * 4, rewardBgs[0].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            case 1:
                // Cells 1 and 11 add gemReward + 5 = 15 to the Mxb on the GemPanel two levels up,
                // and their popup uses sprite 8.
                rewardCount = GameReward.gemReward + 5;
                transform.parent.parent.GetComponent<GemPanel>().Mxb += (int)rewardCount;
                StartCoroutine("ShowRewardPanel", 8);
                StartCoroutine("RainTween", gameReward.sprites[8]);
                StartCoroutine("ShowCloseBtn", 3.5f);
                break;
            // 持续 2 分钟三力量宝石
            case 2:
                gameReward.buff.SetBuffInfo(3, GameReward.buffTime, rewardBgs[2].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 2 分钟效率加成
            case 3:
                gameReward.buff.SetBuffInfo(0, GameReward.buffTime, rewardBgs[3].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 2 分钟人口宝石点击效率加成
            case 4:
                gameReward.buff.SetBuffInfo(1, GameReward.buffTime, rewardBgs[4].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 2 分钟三力量宝石 
            case 5:
                gameReward.buff.SetBuffInfo(2, GameReward.buffTime, rewardBgs[5].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            case 6:
                // Cells 6 and 16 add gemReward = 10 to Manager.instace.Gem, and their popup uses
                // sprite 7.
                rewardCount = GameReward.gemReward;
                Manager.instace.Gem += rewardCount;
                StartCoroutine("ShowRewardPanel", 7);
                StartCoroutine("RainTween", gameReward.sprites[7]);
                StartCoroutine("ShowCloseBtn", 3.5f);
                break;
            // 持续 4 分钟效率加成 
            case 7:
                gameReward.buff.SetBuffInfo(3, GameReward.buffTime * 2, rewardBgs[7].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 4 分钟智力宝石 
            case 8:
                gameReward.buff.SetBuffInfo(0, GameReward.buffTime * 2, rewardBgs[8].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 4 分钟梦想币产量x2 
            case 9:
                gameReward.buff.SetBuffInfo(1, GameReward.buffTime * 2, rewardBgs[9].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 4 分钟点击效率加成
            case 10:
                gameReward.buff.SetBuffInfo(2, GameReward.buffTime * 2, rewardBgs[10].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            case 11:
                rewardCount = GameReward.gemReward + 5;
                transform.parent.parent.GetComponent<GemPanel>().Mxb += (int)rewardCount;
                StartCoroutine("ShowRewardPanel", 8);
                StartCoroutine("RainTween", gameReward.sprites[8]);
                StartCoroutine("ShowCloseBtn", 3.5f);
                break;
            // 持续 6 分钟三力量宝石
            case 12:
                gameReward.buff.SetBuffInfo(3, GameReward.buffTime * 3, rewardBgs[12].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            case 13:
                gameReward.buff.SetBuffInfo(0, GameReward.buffTime * 3, rewardBgs[13].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 6 分钟梦想币产量x2
            case 14:
                gameReward.buff.SetBuffInfo(1, GameReward.buffTime * 3, rewardBgs[14].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 6 分钟时间宝石
            case 15:
                gameReward.buff.SetBuffInfo(2, GameReward.buffTime * 3, rewardBgs[15].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            case 16:
                rewardCount = GameReward.gemReward;
                Manager.instace.Gem += rewardCount;
                StartCoroutine("ShowRewardPanel", 7);
                StartCoroutine("RainTween", gameReward.sprites[7]);
                StartCoroutine("ShowCloseBtn", 3.5f);
                break;
            // 持续 8 分钟时间宝石
            case 17:
                gameReward.buff.SetBuffInfo(3, GameReward.buffTime * 4, rewardBgs[17].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            case 18:
                gameReward.buff.SetBuffInfo(0, GameReward.buffTime * 4, rewardBgs[18].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
            // 持续 8 分钟现实宝石
            case 19:
                gameReward.buff.SetBuffInfo(1, GameReward.buffTime * 4, rewardBgs[19].transform.position);
                StartCoroutine("ShowCloseBtn", 1f);
                break;
        }
    }
    #endregion
    /// <summary>
    /// Deactivation stops any pending ShowCloseBtn coroutine, so isStart is cleared here to keep
    /// the go button usable, and the last highlighted cell is reset to the normal sprite.
    /// </summary>
    private void OnDisable()
    {
        isStart = false;
        if (lastSelectedImage != null)
        {
            lastSelectedImage.sprite = rewardBgSprites[1];
        }
    }
}
