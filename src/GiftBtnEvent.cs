/*
 * Repeats a gift button's click while it is held. After half a second of pressing, every 0.15 s it
 * calls the handler chosen in Awake max times in one burst. This continues until the pointer is
 * released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
// 礼物按钮型长按


public class GiftBtnEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    bool isDown;
    float lastDownTime;          // 上一次按下时间
    float delay = .5f;           // 只有按下0.5秒才启动连点
    float clickGap = .15f;       // 每次间隔0.15秒
    float timer;
    // 使用代理优化方法执行
    GiftType giftType;
    UnityAction action;
    // 连击上线
    int max = 200;
    private void Awake()
    {
        giftType = transform.parent.parent.GetComponent<GiftType>();
        string parentName = transform.parent.name;
        // The handler comes from the first digit 0 to 4 found in the parent's name, tested in that
        // order, so a name like "btn13" picks OnBtn_1_Click; any other name uses OnBtn_5_Click.
        if (parentName.Contains("0"))
        {
            action = giftType.OnBtn_0_Click;
        }
        else if (parentName.Contains("1"))
        {
            action = giftType.OnBtn_1_Click;
        }
        else if (parentName.Contains("2"))
        {
            action = giftType.OnBtn_2_Click;
        }
        else if (parentName.Contains("3"))
        {
            action = giftType.OnBtn_3_Click;
        }
        else if (parentName.Contains("4"))
        {
            action = giftType.OnBtn_4_Click;
        }
        else
        {
            action = giftType.OnBtn_5_Click;
        }
        // Caps the burst at transmigration + 1, never above 200; for example, transmigration 4
        // gives 5 calls per burst.
        max = max > Manager.instace.transmigration + 1 ? Manager.instace.transmigration + 1 : max;
    }

    private void Update()
    {
        if (!isDown)
        {
            return;
        }
        if (Time.time - lastDownTime > delay)
        {
            timer += Time.deltaTime;
            if (timer > clickGap)
            {
                timer = 0;
                for (int i = 0; i < max; i++)
                {
                    action();
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        lastDownTime = Time.time;
        isDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
    }
}
