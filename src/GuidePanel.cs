/*
 * Runs a one-time tutorial overlay: a start screen, then a looping hand pointer and caption that
 * walk the player through four actions in order. Start localizes the texts and caches references;
 * the start button shrinks the screen and calls Guide, which begins step 1. Update polls the
 * current step every gap seconds and, when its condition holds, fades the hand, moves it to the
 * next target and advances steps. After step 4 a coroutine hides the object, and OnDisable records
 * the guide as done in PlayerPrefs and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GuidePanel : MonoBehaviour {

    bool guide;

    RectTransform hand;

    Image handImage;

    Transform title;

    Text text;

    SoldierPanel soldierPanel;

    RectTransform content;

    /// <summary>
    /// Seconds between step checks in Update.
    /// </summary>
    float gap = 0.2f;

    /// <summary>
    /// Current tutorial step: 0 before Guide, 1 to 4 while waiting on each action, and 5 once
    /// finished, where no case matches.
    /// </summary>
    sbyte steps;

    /// <summary>
    /// Left-button presses, counted only during step 3.
    /// </summary>
    sbyte click;

    float timer;

    // Use this for initialization
    void Start () {
        Transform openScreen = transform.Find("openScreen");
        openScreen.Find("welcome").GetComponent<Text>().text = Manager.instace.baseLanguage[101];
        // The language entry holds a literal backslash-n, replaced here with a real line break.
        openScreen.Find("des").GetComponent<Text>().text = Manager.instace.baseLanguage[102].Replace(@"\n", "\n");
        openScreen.Find("startGame/Text").GetComponent<Text>().text = Manager.instace.baseLanguage[103];
        openScreen.Find("startGame").GetComponent<Button>().onClick.AddListener(() =>
        {
            openScreen.DOScale(0, 0.3f).SetEase(Ease.InQuad).onComplete = () =>
            {
                openScreen.gameObject.SetActive(false);
                Guide();
            };
        });
        hand = transform.Find("hand").GetComponent<RectTransform>();
        handImage = hand.GetComponent<Image>();
        soldierPanel = Manager.instace.transform.Find("operatePanel/soldierPanel").GetComponent<SoldierPanel>();
        content = soldierPanel.transform.Find("scroll/content").GetComponent<RectTransform>();
        title = transform.Find("title");
        text = title.Find("Text").GetComponent<Text>();
    }

    private void Guide()
    {
        hand.gameObject.SetActive(true);
        text.text = Manager.instace.baseLanguage[104];
        title.gameObject.SetActive(true);
        hand.transform.position = Manager.instace.soldierInfoItemList[0].transform.position + new Vector3(1.5f, 0);
        hand.DOAnchorPos(hand.anchoredPosition + new Vector2(-50, 50), 1).SetLoops(-1,LoopType.Restart);
        // Steps goes from 0 to 1; guide stays false until here, so Update does nothing while the
        // start screen shows.
        steps++;
        guide = true;
    }
	
	// Update is called once per frame
	void Update () {
        if (!guide)
        {
            return;
        }
        if(steps == 3)
        {
            // Any left click anywhere counts. On the fifth, timer is set to gap so the check below
            // passes in this same frame instead of waiting up to gap seconds.
            if (Input.GetMouseButtonDown(0))
            {
                click++;
                if (click == 5)
                {
                    timer = gap;
                }
            }
        }
        timer += Time.deltaTime;
        if (timer < gap)
        {
            return;
        }
        timer = 0;
        switch (steps)
        {
            case 1:
                // Waits until the soldier panel is open and showing the first soldier's item.
                if (soldierPanel.soldierInfoItem == Manager.instace.soldierInfoItemList[0] && soldierPanel.gameObject.activeSelf)
                {
                    hand.DOKill();
                    // Each transition fades the hand out over 0.1 s and only then repositions it.
                    // Steps advances at once, so the next check already looks for the next action.
                    handImage.DOColor(new Color(1, 1, 1, 0), 0.1f).onComplete = () =>
                    {
                        hand.transform.position = Manager.instace.soldierInfoItemList[0].transform.position + new Vector3(1,-3);
                        handImage.color = new Color(1, 1, 1, 1);
                        hand.DOAnchorPos(hand.anchoredPosition + new Vector2(0, 200), 1.5f).SetLoops(-1,LoopType.Restart);
                        text.text = Manager.instace.baseLanguage[105];
                    };
                    steps++;
                }
                break;
            case 2:
                // Waits until the list has been scrolled so its content sits more than 500 units
                // up.
                if(content.anchoredPosition.y > 500)
                {
                    hand.DOKill();
                    handImage.DOColor(new Color(1, 1, 1, 0), 0.1f).onComplete = () =>
                    {
                        hand.transform.position = Manager.instace.boss.transform.position;
                        hand.anchoredPosition += new Vector2(40, 0);
                        handImage.color = new Color(1, 1, 1, 1);
                        hand.DOAnchorPos(hand.anchoredPosition + new Vector2(-50, 50), 0.35f).SetLoops(-1,LoopType.Restart);
                        text.text = Manager.instace.baseLanguage[106];
                    };
                    steps++;
                }
                break;
            case 3:
                if(click == 5)
                {
                    hand.DOKill();
                    handImage.DOColor(new Color(1, 1, 1, 0), 0.1f).onComplete = () =>
                    {
                        hand.transform.position = Manager.instace.transform.Find("operatePanel/bottomBar/buyPanelBtn").transform.position;
                        hand.anchoredPosition += new Vector2(70, 0);
                        handImage.color = new Color(1, 1, 1, 1);
                        hand.DOAnchorPos(hand.anchoredPosition + new Vector2(-40, 50), 1.5f).SetLoops(-1,LoopType.Restart);
                        text.text = Manager.instace.baseLanguage[107];
                        title.position += new Vector3(0, 3);
                    };
                    steps++;
                }
                break;
            case 4:
                if(Manager.instace.buyPanel.gameObject.activeSelf)
                {
                    hand.DOKill();
                    handImage.DOColor(new Color(1, 1, 1, 0), 0.1f);
                    text.text = Manager.instace.baseLanguage[108];
                    title.position += new Vector3(0, 4);
                    // Steps becomes 5, and Update no longer matches any case.
                    StartCoroutine(Close());
                    steps++;
                }
                break;
        }
	}

    IEnumerator Close()
    {
        yield return new WaitForSeconds(4);
        title.DOScale(0, 0.2f).SetEase(Ease.InCubic).onComplete = () =>
          {
              gameObject.SetActive(false);
          };
    }

    /// <summary>
    /// Any disable, including the one at the end of Close, marks the guide as seen and destroys the
    /// panel.
    /// </summary>
    private void OnDisable()
    {
        PlayerPrefs.SetInt("guide", 1);
        Destroy(gameObject);
    }
}
