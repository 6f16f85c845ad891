/*
 * Shows a five-star rating prompt. Clicking a star lights that star and every star before it. The
 * rate button then either opens a store page or just dismisses the panel, depending on which stars
 * are lit. Both paths write 1 under the "rate" preference key before the panel is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RatePanel : MonoBehaviour {

    /// <summary>
    /// Holds the highlight image of each star; image i is lit when star i or any later star was the
    /// last one clicked.
    /// </summary>
    private GameObject[] stars = new GameObject[5];

    private void Awake() {
        transform.Find("rateBtn/Text").GetComponent<Text>().text = Manager.instace.baseLanguage[74];
        transform.Find("Text").GetComponent<Text>().text = Manager.instace.baseLanguage[73];

        stars[0] = transform.Find("star_0/Image").gameObject;
        stars[1] = transform.Find("star_1/Image").gameObject;
        stars[2] = transform.Find("star_2/Image").gameObject;
        stars[3] = transform.Find("star_3/Image").gameObject;
        stars[4] = transform.Find("star_4/Image").gameObject;

        // Star k lights stars 0 through k, so clicking star_2 leaves three images lit and two
        // dark.
        transform.Find("star_0").GetComponent<Button>().onClick.AddListener(() => {
            Light(true, false, false, false, false);
        });
        transform.Find("star_1").GetComponent<Button>().onClick.AddListener(() => {
            Light(true, true, false, false, false);
        });
        transform.Find("star_2").GetComponent<Button>().onClick.AddListener(() => {
            Light(true, true, true, false, false);
        });
        transform.Find("star_3").GetComponent<Button>().onClick.AddListener(() => {
            Light(true, true, true, true, false);
        });
        transform.Find("star_4").GetComponent<Button>().onClick.AddListener(() => {
            Light(true, true, true, true, true);
        });

        transform.Find("rateBtn").GetComponent<Button>().onClick.AddListener(() => {
            // Star 3 is lit only after star_3 or star_4 was clicked, so four or five stars opens
            // the store, and any lower rating (including none) closes the panel.
            if (stars[3].activeSelf) {
                Rate();
            } else {
                Close();
            }
        });

        // Grows the panel to full scale over 0.3 seconds when it opens.
        transform.DOScale(1, 0.3f).SetEase(Ease.OutQuad);
    }

    private void Close() {
        PlayerPrefs.SetInt("rate", 1);
        // Shrinks over 0.3 seconds and destroys the panel only when the tween completes.
        transform.DOScale(0, 0.3f).SetEase(Ease.OutQuad).onComplete = () => { Destroy(gameObject); };
    }

    private void Rate() {
        // The store channel is read from the UM component on the object tagged SDK.
        UM um = GameObject.FindGameObjectWithTag("SDK").GetComponent<UM>();

        if (um == null) {
            Destroy(gameObject);
            return;
        }

        string url = string.Empty;

        // Picks the store page to open from the channel that UM reports.
        if (um.channel == Channel.TapTap) {
            // taptap
            url = "https://www.taptap.com/app/YOUR_TAPTAP_APP_ID";

        } else if (um.channel == Channel.AppStore) {
            // apple
            url = "itms-apps://itunes.apple.com/cn/app/idYOUR_APPSTORE_APP_ID";
        }

        Application.OpenURL(url);

        // Like Close, this marks the rating as handled, but it destroys the panel at once without
        // the shrink tween.
        PlayerPrefs.SetInt("rate", 1);
        Destroy(gameObject);
    }

    /// <summary>
    /// Each flag sets one star image active, in index order.
    /// </summary>
    private void Light(bool s_0, bool s_1, bool s_2, bool s_3, bool s_4) {
        stars[0].SetActive(s_0);
        stars[1].SetActive(s_1);
        stars[2].SetActive(s_2);
        stars[3].SetActive(s_3);
        stars[4].SetActive(s_4);
    }
}
