/*
 * Turns a press-and-hold on a UI element into repeated calls. Once held past the 0.5-second delay,
 * action fires each time accumulated frame time exceeds 0.15 seconds, until release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class BtnEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    bool isDown;
    float lastDownTime, delay = 0.5f, clickGap = 0.15f, timer;
    public UnityAction action;
    //背包
    public SoldierPanel soldierPanel;

    void Update()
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
                action.Invoke();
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
        // Release stops repeats; timer keeps its leftover, so the next hold may fire sooner.
        isDown = false;
        if (soldierPanel != null)
        {
            StartCoroutine(soldierPanel.BreakBtn());
        }
    }
}
