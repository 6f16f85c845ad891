/*
 * Exchanges gold and gems at a fixed rate. One button spends count gold for one gem, the other
 * turns one gem into count gold, and either one calls Manager's ScaleTween on the matching counter
 * text when the balance falls short. The panel scales up from zero when enabled and scales back to
 * zero before it deactivates on close.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SwitchPanel : MonoBehaviour
{
    Button switchBtn_0;
    Button switchBtn_1;
    
    Button closeBtn;

    private Text switchBtn_0_text;
    private Text switchBtn_1_text;

    /// <summary>
    /// Gold per gem in both directions. Both ratio labels are built from it in Awake, e.g. "10000
    /// :1".
    /// </summary>
    private int count = 10000;
    void Awake()
    {
        transform.localScale = Vector3.zero;
        
        switchBtn_0 = transform.Find("Image/switchBtn_0").GetComponent<Button>();
        switchBtn_1 = transform.Find("Image/switchBtn_1").GetComponent<Button>();

        switchBtn_0_text = switchBtn_0.transform.Find("Text").GetComponent<Text>();
        switchBtn_1_text = switchBtn_1.transform.Find("Text").GetComponent<Text>();

        transform.Find("Image/ratioText_0").GetComponent<Text>().text = count + " :1";
        transform.Find("Image/ratioText_1").GetComponent<Text>().text = "1 :" + count;

        switchBtn_0.onClick.AddListener(() =>
        {
            if (Manager.instace.Gold >= count)
            {
                Manager.instace.Gold -= count;

                Manager.instace.Gem += 1;
            }
            else
            {
                Manager.instace.ScaleTween(Manager.instace.goldText.transform, 1.5f);
            }
        });
        
        switchBtn_1.onClick.AddListener(() =>
        {
            if (Manager.instace.Gem >= 1)
            {
                Manager.instace.Gold += count;
                
                Manager.instace.Gem -= 1;
            }
            else
            {
                Manager.instace.ScaleTween(Manager.instace.gemText.transform, 1.5f);
            }
        });
        
        closeBtn = transform.Find("Image/closeBtn").GetComponent<Button>();
        closeBtn.onClick.AddListener(() => {
            transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutQuad).onComplete = () =>
            {
                gameObject.SetActive(false);
            };
        });
    }

    void OnEnable()
    {
        // Awake has already set the text fields and the zero scale by the first enable. Each
        // enable re-reads the label and replays the 0.3 s scale-in.
        switchBtn_0_text.text = switchBtn_1_text.text = Manager.instace.baseLanguage[27];
        
        transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InQuad);
    }
}
