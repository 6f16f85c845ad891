/*
 * Plays the logo screen while the next scene loads in the background. The images fade in and shake
 * until loading reaches 0.9 progress and at least two seconds have passed; then pairs of images
 * slide together and the scene is activated. The target is "game" when PlayerPrefs holds the key
 * soldier_0, and "story" otherwise. Update polls the load each frame. ChangeScene stops both that
 * polling and the shake loop before the final moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class LogoUI : MonoBehaviour
{
    public string TargetSceneName = "game";
    private AsyncOperation asyncOperation;
    [SerializeField]
     private Image[] img_ShakeArr;
    private float time;
    /// <summary>
    /// Keeps the latest shake tween for each image so ChangeScene can kill them; this array and
    /// ChangeScene both assume nine images.
    /// </summary>
    Tweener[] tweenerArr = new Tweener[9];
    private void Start()
    {
        for(int i=0;i<img_ShakeArr.Length;i++)
        {
            img_ShakeArr[i].DOFade(1f, 0.4f);
        }
        StartCoroutine(Shake());
        if (PlayerPrefs.HasKey("soldier_0"))
        {
            TargetSceneName = "game";
        }
        else
        {
            TargetSceneName = "story";
        }
        asyncOperation = SceneManager.LoadSceneAsync(TargetSceneName);
        // With activation held back, load progress stops at 0.9, which is why Update tests for 0.9
        // rather than 1.
        asyncOperation.allowSceneActivation = false;
    }
    private void Update()
    {
        time += Time.deltaTime;
        if (asyncOperation.progress >= 0.9f && time >= 2)
        {
            ChangeScene();
        }
    }
    private IEnumerator Shake()
    {
        while (true)
        {
            for (int i = 0; i < img_ShakeArr.Length; i++)
            {
                // A fresh 0.3-second shake starts for every image every 0.3 seconds, so the shakes
                // run back to back.
                tweenerArr[i] = img_ShakeArr[i].transform.DOShakePosition(0.3f, 1, 10, 90, false, true);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }
    private  void ChangeScene()
    {
        // Runs once: Update stops, and so does the shake loop, before the pieces merge.
        enabled = false;
        StopAllCoroutines();
        for (int i = 0; i < tweenerArr.Length; i++)
        {
            tweenerArr[i].Kill();
        }
        // Images 1 and 2 move onto 0, 4 and 5 onto 3, and 7 and 8 onto 6. All six moves take 0.5
        // seconds, so only the last one's completion activates the scene.
        img_ShakeArr[1].transform.DOMove(img_ShakeArr[0].transform.position, 0.5f);
        img_ShakeArr[2].transform.DOMove(img_ShakeArr[0].transform.position, 0.5f);
        img_ShakeArr[4].transform.DOMove(img_ShakeArr[3].transform.position, 0.5f);
        img_ShakeArr[5].transform.DOMove(img_ShakeArr[3].transform.position, 0.5f);
        img_ShakeArr[7].transform.DOMove(img_ShakeArr[6].transform.position, 0.5f);
        img_ShakeArr[8].transform.DOMove(img_ShakeArr[6].transform.position, 0.5f).onComplete = delegate {
            asyncOperation.allowSceneActivation = true;
        };
    }
}
