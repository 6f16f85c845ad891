/*
 * Plays a short effect in which this object's child images fall and spin for 2 seconds, then the
 * object hides itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Rain : MonoBehaviour
{
    List<Image> images = new List<Image>();
    List<float> speeds = new List<float>();
    List<Vector2> originalPos = new List<Vector2>();
    float timer;
    public void SetImage(Sprite sprite)
    {
        // Child images and their start positions are cached on the first call only, so every later
        // call resets from the same origins.
        if (images.Count == 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                images.Add(transform.GetChild(i).GetComponent<Image>());
                originalPos.Add(images[i].rectTransform.anchoredPosition);
            }
        }
        timer = 2;
        speeds.Clear();
        for (int i = 0; i < images.Count; i++)
        {
            images[i].sprite = sprite;
            images[i].SetNativeSize();
            images[i].rectTransform.anchoredPosition = originalPos[i];
            // Integer Random.Range excludes its top, so speed is 10 to 14 units per second, and
            // the position offsets are -20 to 19 and -40 to 39.
            speeds.Add(Random.Range(10, 15));

            images[i].transform.eulerAngles = new Vector3(0, Random.Range(0, 360));
            images[i].rectTransform.anchoredPosition = new Vector2(images[i].rectTransform.anchoredPosition.x + Random.Range(-20, 20), images[i].rectTransform.anchoredPosition.y + Random.Range(-40, 40));
        }
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < images.Count; i++)
        {
            // Each image turns 10 degrees per frame about the vertical axis and moves down at its
            // own speed until the 2 s timer runs out.
            images[i].transform.Rotate(Vector3.up, 10);
            images[i].rectTransform.Translate(Vector3.down * Time.deltaTime * speeds[i]);
        }
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            gameObject.SetActive(false);
        }
    }
}
