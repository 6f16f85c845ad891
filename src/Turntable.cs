/*
 * Runs a paid prize wheel. Clicking the pointer spends Mxb and sets run, and Update then spins
 * rewardBg at a speed that drops by a fixed amount each frame. When the speed reaches zero,
 * GetReward maps the resting angle to a buff through gameReward.buff. OnEnable sets up references
 * once, restarts the blinking lights and re-rolls speed and slowdown, and ShowCloseBtn calls it
 * again after each spin to arm the next one.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Turntable : MonoBehaviour
{
    Transform rewardBg;
    
    private Text miss_0;
    private Text miss_1;
    
    Button pointerBtn;
    Button closeBtn;
    
    bool run = false;
    float speed;

    private GameReward gameReward;
    
    private bool isStart = false;

    private float reduce;
    void OnEnable()
    {
        // rewardBg doubles as the set-up flag, so lookups and listeners are added only once even
        // though OnEnable also runs from ShowCloseBtn.
        if (rewardBg == null)
        {
            imageSprits[0] = Resources.Load("Texture/大转盘4", typeof(Sprite)) as Sprite;
            imageSprits[1] = Resources.Load("Texture/大转盘5", typeof(Sprite)) as Sprite;

            rewardBg = transform.Find("rewardBg");
            miss_0 = rewardBg.Find("miss_0").GetComponent<Text>();
            miss_1 = rewardBg.Find("miss_1").GetComponent<Text>();

            pointerBtn = transform.Find("pointerBtn").GetComponent<Button>();
            pointerBtn.onClick.AddListener(OnPointerClick);

            buff[0] = rewardBg.Find("atk");
            buff[1] = rewardBg.Find("aspd");
            buff[2] = rewardBg.Find("crystal");
            buff[3] = rewardBg.Find("resistance");
            
            gameReward = transform.parent.GetComponent<GameReward>();

            // Children from index 2 on are the light images.
            for (sbyte i = 2; i < transform.childCount; i++)
            {
                lightImages.Add(transform.GetChild(i).GetComponent<Image>());
            }

            closeBtn = transform.parent.Find("closeBtn").GetComponent<Button>();
            
            closeBtn.onClick.AddListener(() =>
            {
                if (!gameObject.activeSelf)
                    return;

                gameObject.SetActive(false);
                
                gameReward.gameObject.SetActive(false);
            });
        }

        miss_1.text = miss_0.text = Manager.instace.baseLanguage[79];

        // Stopping all coroutines first keeps repeated enables from stacking several blink loops
        // on the same light.
        StopAllCoroutines();
        
        // Even and odd lights start on opposite frames and each toggles every 0.5 s, so neighbours
        // alternate.
        for (sbyte i = 0; i < lightImages.Count; i++)
        {
            if (i % 2 == 0)
            {
                lightImages[i].sprite = imageSprits[1];
                StartCoroutine(SwitchSprite(lightImages[i], 0));
            }
            else
            {
                lightImages[i].sprite = imageSprits[0];
                StartCoroutine(SwitchSprite(lightImages[i], 1));
            }
        }

        // Int arguments give 1080 to 1439 degrees per second. reduce is a float from 7 to 10.
        speed = Random.Range(1080, 1440);
        reduce = Random.Range(7f, 10);
        
        run = false;
        
        isStart = false;
    }

    IEnumerator SwitchSprite(Image image, int index)
    {
        yield return new WaitForSeconds(0.5f);
        
        image.sprite = imageSprits[index];
        
        StartCoroutine(SwitchSprite(image, index == 0 ? 1 : 0));
    }

    private System.Collections.Generic.List<Image> lightImages = new System.Collections.Generic.List<Image>();
    private Sprite[] imageSprits = new Sprite[2];
    private Transform[] buff = new Transform[4];

    void OnPointerClick()
    {
        if (isStart || Manager.instace.gemPanel.Mxb < GemPanel.turntablePrice)
            return;

        Manager.instace.gemPanel.Mxb -= GemPanel.turntablePrice;
        
        isStart = true;
        
        run = true;

        closeBtn.gameObject.SetActive(false);
    }

    void Update()
    {
        if (!run)
            return;

        rewardBg.Rotate(Vector3.back, speed * Time.deltaTime);

        // The slowdown is applied per frame, so e.g. a speed of 1200 with reduce 8 stops after 150
        // frames, whatever the frame rate.
        speed -= reduce;

        if (speed <= 0)
        {
            speed = 0;
            run = false;
            
            GetReward();
        }
    }

    IEnumerator ShowCloseBtn()
    {
        yield return new WaitForSeconds(1);
        
        closeBtn.gameObject.SetActive(true);

        OnEnable();
    }

    void GetReward()
    {
        // eulerAngles.z lies in 0 to 360 and is split into 60-degree sectors. 30 to 90 and 210 to
        // 270 give no buff, 90 to 150 gives buff 1, 150 to 210 buff 2, 270 to 330 buff 3, and the
        // rest, e.g. 10 or 345, gives buff 0 at the atk marker.
        if (rewardBg.eulerAngles.z >= 30 && rewardBg.eulerAngles.z <= 90)
        {
                
        }
        else if (rewardBg.eulerAngles.z >= 90 && rewardBg.eulerAngles.z < 150)
        {
            gameReward.buff.SetBuffInfo(1, GameReward.buffTime, buff[1].position);
        }
        else if (rewardBg.eulerAngles.z >= 150 && rewardBg.eulerAngles.z < 210)
        {
            gameReward.buff.SetBuffInfo(2, GameReward.buffTime, buff[2].position);
        }
        else if (rewardBg.eulerAngles.z >= 210 && rewardBg.eulerAngles.z < 270)
        {
                
        }
        else if (rewardBg.eulerAngles.z >= 270 && rewardBg.eulerAngles.z < 330)
        {
            gameReward.buff.SetBuffInfo(3, GameReward.buffTime, buff[3].position);
        }
        else
        {
            gameReward.buff.SetBuffInfo(0, GameReward.buffTime, buff[0].position);
        }
        
        StartCoroutine(ShowCloseBtn());
    }
}
