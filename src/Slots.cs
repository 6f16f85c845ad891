/*
 * Runs a paid slot-machine round: a click spends Mxb, animates the lever, then spins three lower
 * and three upper reel images through chained DOTween moves. OnEnable rolls the outcome and each
 * reel's pass count beforehand, and the upper reels land on the won symbol or on a losing set that
 * never shows three alike. A win shows the symbol through gameReward.rain, adds the prize and
 * reports it. Both paths end in ShowCloseBtn, which shows the close button and calls OnEnable to
 * arm the next round.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Slots : MonoBehaviour
{
    private Button btn;
    private Button closeBtn;

    private Image left;
    private Image middle;
    private Image right;

    private Image left_up;
    private Image middle_up;
    private Image right_up;

    /// <summary>
    /// Pass counters, decremented in tween callbacks; a reel stops once its counter drops below
    /// zero.
    /// </summary>
    private int leftMoveRate;
    private int middleMoveRate;
    private int rightMoveRate;

    private int left_up_MoveRate;
    private int middle_up_MoveRate;
    private int right_up_MoveRate;

    private Image stick;

    /// <summary>
    /// Chosen in OnEnable and used both as a sprite index and as the prize case; -1 means a losing
    /// round.
    /// </summary>
    private int rewardIndex;
    private long rewardCount;

    private bool isStart;

    private GameReward gameReward;

    /// <summary>
    /// Start positions in the order left, middle, right, left_up, middle_up, right_up; OnDisable
    /// restores them.
    /// </summary>
    private Vector2[] originalPos = new Vector2[6];
    /// <summary>
    /// Stick plays indices 1 to 4, which gives frames 1, 2, 1, 0, so the lever ends on its first
    /// frame.
    /// </summary>
    private Sprite[] stickSprites = new Sprite[5];

    /// <summary>
    /// Win weights in percent for indices 0 to 6. They total 80, so rolls of 80 to 99 leave
    /// rewardIndex at -1.
    /// </summary>
    private int[] prob = new int[] { 20, 15, 15, 10, 10, 5, 5 };
    
    void Awake()
    {
        btn = GetComponent<Button>();

        left = transform.Find("content/left").GetComponent<Image>();
        middle = transform.Find("content/middle").GetComponent<Image>();
        right = transform.Find("content/right").GetComponent<Image>();

        left_up = transform.Find("content/left_up").GetComponent<Image>();
        middle_up = transform.Find("content/middle_up").GetComponent<Image>();
        right_up = transform.Find("content/right_up").GetComponent<Image>();

        // gameReward is read only at click time, after Awake has assigned it. isStart and the
        // price check block a second spin and a spin the player can't afford.
        btn.onClick.AddListener(() =>
        {
            if (isStart || Manager.instace.gemPanel.Mxb < GemPanel.slotsPrice)
                return;

            Manager.instace.gemPanel.Mxb -= GemPanel.slotsPrice;

            isStart = true;
            
            StartCoroutine(Stick(1));
            
            gameReward.CloseRewardBg();
        });

        originalPos[0] = left.rectTransform.anchoredPosition;
        originalPos[1] = middle.rectTransform.anchoredPosition;
        originalPos[2] = right.rectTransform.anchoredPosition;
        originalPos[3] = left_up.rectTransform.anchoredPosition;
        originalPos[4] = middle_up.rectTransform.anchoredPosition;
        originalPos[5] = right_up.rectTransform.anchoredPosition;

        gameReward = transform.parent.GetComponent<GameReward>();

        stick = transform.Find("stick").GetComponent<Image>();

        stickSprites[0] = Resources.Load("Texture/老虎机1", typeof(Sprite)) as Sprite;
        stickSprites[1] = Resources.Load("Texture/老虎机2", typeof(Sprite)) as Sprite;
        stickSprites[2] = Resources.Load("Texture/老虎机3", typeof(Sprite)) as Sprite;
        stickSprites[3] = stickSprites[1];
        stickSprites[4] = stickSprites[0];

        closeBtn = transform.parent.Find("closeBtn").GetComponent<Button>();
        // The button is looked up on the parent, so the active check makes a hidden slot machine
        // ignore its clicks.
        closeBtn.onClick.AddListener(() =>
        {
            if (!gameObject.activeSelf)
                return;

            gameObject.SetActive(false);
            
            gameReward.CloseRewardBg();
            
            gameReward.gameObject.SetActive(false);
        });
        

    }

    /// <summary>
    /// Shows one lever frame every 0.08 s, and each call starts the next. From Stick(1) the reels
    /// start after four frames, about 0.32 s. The close button stays hidden until ShowCloseBtn.
    /// </summary>
    IEnumerator Stick(int index)
    {
        closeBtn.gameObject.SetActive(false);
        
        yield return new WaitForSeconds(0.08f);

        stick.sprite = stickSprites[index];

        if (index == stickSprites.Length - 1)
        {
            MoveLowerReel(left, 120, 0.1f);
            MoveUpperReel(left_up, 120, 0.1f);
            
            MoveLowerReel(middle, 120, 0.1f);
            MoveUpperReel(middle_up, 120, 0.1f);
            
            MoveLowerReel(right, 120, 0.1f);
            MoveUpperReel(right_up, 120, 0.1f);

            yield break;
        }

        StartCoroutine(Stick(++index));
    }

    private void OnEnable()
    {
        // Int Random.Range excludes its maximum, so left gets 4 to 6 passes, middle 3 more and
        // right 2 more, e.g. 5, 8, 10. All reels tick together, so they stop left to right.
        leftMoveRate = left_up_MoveRate = Random.Range(4, 7);
        middleMoveRate = middle_up_MoveRate = leftMoveRate + 3;
        rightMoveRate = right_up_MoveRate = middleMoveRate + 2;
        
        rewardCount = 0;
        
        // Cumulative pick: a roll of 42 passes 20 and 35 and falls under 50, giving index 2. A
        // roll of 85 passes every running total and keeps -1.
        rewardIndex = -1;
        int rewardprob = Random.Range(0, 100);
        int currentprob = 0;
        for (sbyte i = 0; i < prob.Length; i++)
        {
            currentprob += prob[i];
            if (rewardprob < currentprob)
            {
                rewardIndex = i;
                break;
            }
        }

        isStart = false;
    }

    /// <summary>
    /// Slides a lower reel to -dis. While its counter stays at zero or above, the reel gets a
    /// random symbol, jumps to +dis, slides to 0 and recurses. Once the counter drops below zero
    /// the reel is left at -dis, so the upper reel shows the result. A counter of 5 gives six
    /// descents.
    /// </summary>
    void MoveLowerReel(Image image, float dis, float time)
    {
        image.rectTransform.DOAnchorPosY(-dis, time).SetEase(Ease.Linear).onComplete = () =>
        {
            if (image == left)
            {
                leftMoveRate--;

                if (leftMoveRate < 0)
                    return;
            }
            else if (image == middle)
            {
                middleMoveRate--;

                if (middleMoveRate < 0)
                    return;
            }
            else if (image == right)
            {
                rightMoveRate--;

                if (rightMoveRate < 0)
                    return;
            }

            image.sprite = gameReward.sprites[Random.Range(0, 7)];
            image.SetNativeSize();
            
            image.rectTransform.anchoredPosition = new Vector2(image.rectTransform.anchoredPosition.x, dis);

            image.rectTransform.DOAnchorPosY(0, time).SetEase(Ease.Linear).onComplete = () => { MoveLowerReel(image, dis, time); };
        };
    }

    /// <summary>
    /// Slides an upper reel to 0 and counts a pass, then slides it to -dis and restarts it from
    /// +dis. On the pass where its counter reads 0 it takes the final symbol while at -dis. The
    /// next arrival at 0 shows that symbol, and the count of -1 stops the reel there.
    /// </summary>
    void MoveUpperReel(Image image, float dis, float time)
    {
        image.rectTransform.DOAnchorPosY(0, time).SetEase(Ease.Linear).onComplete = () =>
        {
            if (image == left_up)
            {
                left_up_MoveRate--;

                if (left_up_MoveRate < 0)
                    return;
            }
            else if (image == middle_up)
            {
                middle_up_MoveRate--;
                
                if (middle_up_MoveRate < 0)
                    return;
            }
            else if (image == right_up)
            {
                right_up_MoveRate--;
                
                if (right_up_MoveRate < 0)
                    return;
            }

            image.rectTransform.DOAnchorPosY(-dis, time).SetEase(Ease.Linear).onComplete = () =>
            {
                if ((image == left_up && left_up_MoveRate == 0)
                    || (image == middle_up && middle_up_MoveRate == 0)
                    || (image == right_up && right_up_MoveRate == 0))
                {
                    if (rewardIndex >= 0)
                    {
                        image.sprite = gameReward.sprites[rewardIndex];
                        image.SetNativeSize();
                        // The right counter starts two above the middle and all reels tick
                        // together, so it reaches 0 last. Only the right reel's final pass starts
                        // the payout or ShowCloseBtn.
                        if (right_up_MoveRate == 0)
                        {
                            StartCoroutine(RainTween(image.sprite));
                        }
                    }
                    else
                    {
                        // Re-rolling the right reel while it matches the middle one means a losing
                        // round never shows three equal symbols.
                        do
                        {
                            image.sprite = gameReward.sprites[Random.Range(0, 7)];
                            image.SetNativeSize();
                        } while (image == right_up && image.sprite == middle_up.sprite);

                        if (right_up_MoveRate == 0)
                        {
                            StartCoroutine(ShowCloseBtn());
                        }
                    }
                }

                image.rectTransform.anchoredPosition = new Vector2(image.rectTransform.anchoredPosition.x, dis);

                MoveUpperReel(image, dis, time);
            };
        };
    }

    /// <summary>
    /// Restores the start positions and the lower reels' sprite so the panel opens the same way
    /// next time. The upper reels keep their last symbols.
    /// </summary>
    void OnDisable()
    {
        isStart = false;
        
        left.rectTransform.anchoredPosition = originalPos[0];
        middle.rectTransform.anchoredPosition = originalPos[1];
        right.rectTransform.anchoredPosition = originalPos[2];

        left_up.rectTransform.anchoredPosition = originalPos[3];
        middle_up.rectTransform.anchoredPosition = originalPos[4];
        right_up.rectTransform.anchoredPosition = originalPos[5];

        middle.sprite = right.sprite = left.sprite = gameReward.sprites[6];
        left.SetNativeSize();
        right.SetNativeSize();
        middle.SetNativeSize();
    }

    /// <summary>
    /// Calling OnEnable directly re-rolls the counters and the outcome and clears isStart, so the
    /// next click spins again without reopening the panel.
    /// </summary>
    IEnumerator ShowCloseBtn()
    {
        yield return new WaitForSeconds(0.5f);
        
        closeBtn.gameObject.SetActive(true);

        OnEnable();
    }

    IEnumerator RainTween(Sprite sprite)
    {
        yield return new WaitForSeconds(1.0f);
        
        gameReward.rain.SetImage(sprite);

        StartCoroutine(GetReward());
    }
    
    IEnumerator GetReward()
    {
        yield return new WaitForSeconds(2.0f);

        // Indices 0 to 5 pass one crystal production rate to CrystalReward and add the result to
        // that crystal. Index 6 adds GoldReward to gold. The amount then goes to ReceiveInfo.
        switch (rewardIndex)
        {
            case 0:
                rewardCount = gameReward.CrystalReward(Manager.instace.crystalPanel.PowerProduceRate);
                Manager.instace.crystalPanel.Power += rewardCount;
                break;
            case 1:
                rewardCount = gameReward.CrystalReward(Manager.instace.crystalPanel.SpiritProduceRate);
                Manager.instace.crystalPanel.Spirit += rewardCount;
                break;
            case 2:
                rewardCount = gameReward.CrystalReward(Manager.instace.crystalPanel.RealityProduceRate);
                Manager.instace.crystalPanel.Reality += rewardCount;
                break;
            case 3:
                rewardCount = gameReward.CrystalReward(Manager.instace.crystalPanel.SoulProduceRate);
                Manager.instace.crystalPanel.Soul += rewardCount;
                break;
            case 4:
                rewardCount = gameReward.CrystalReward(Manager.instace.crystalPanel.TimeProduceRate);
                Manager.instace.crystalPanel._Time += rewardCount;
                break;
            case 5:
                rewardCount = gameReward.CrystalReward(Manager.instace.crystalPanel.SpaceProduceRate);
                Manager.instace.crystalPanel.Space += rewardCount;
                break;
            case 6:
                rewardCount = gameReward.GoldReward();
                Manager.instace.Gold += rewardCount;
                break;
            case 7:
                rewardCount = GameReward.gemReward;
                Manager.instace.Gem += rewardCount;
                break;
        }

        gameReward.ReceiveInfo(rewardIndex, rewardCount);

        StartCoroutine(ShowCloseBtn());
    }
}
