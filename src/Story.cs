using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Story : MonoBehaviour {
    private Image image_1;
    private Image image_2;

    private Text text;

    private string[] storys;
    
    private Button startGame;
    void Awake()
    {
        image_1 = transform.Find("Image_1").GetComponent<Image>();
        image_2 = transform.Find("Image_2").GetComponent<Image>();
        text = transform.Find("Text").GetComponent<Text>();
        startGame = transform.Find("startGame").GetComponent<Button>();

        startGame.onClick.AddListener(OnClick);
        
        // A zero-length fade hides both images at once, before the first frame, so PlayAnim can
        // fade them in from transparent.
        image_1.DOFade(0, 0);
        image_2.DOFade(0, 0);
    }
	
    void Start ()
    {
        // Each line of the asset becomes one caption. PlayAnim reads up to storys[9], so the asset
        // needs at least ten lines.
        storys = Resources.Load("Data/c_story", typeof(TextAsset)).ToString().Split('\n');

        StartCoroutine(PlayAnim());
    }

    IEnumerator PlayAnim()
    {
        image_1.DOFade(1, 1.0f).onComplete = () =>
        {
            text.color = new Color(1,1,1,0);
            
            // A literal backslash-n in the asset becomes a real line break, so one asset line can
            // hold several caption lines.
            text.text = storys[0].Replace("\\n", "\n");

            text.DOFade(1, 1.5f).SetEase(Ease.InExpo);

        };
        yield return new WaitForSeconds(5.5f);
        
        image_1.DOFade(0, 1.0f);
        text.DOFade(0, 1.0f);
        
        yield return new WaitForSeconds(1.2f);
        
        image_2.DOFade(1, 1.0f).onComplete = () =>
        {
            text.color = new Color(1,1,1,0);
            
            text.text = storys[1];

            text.DOFade(1, 1.5f).SetEase(Ease.InExpo);

        };
        
        yield return new WaitForSeconds(5.0f);
        
        text.DOFade(0, 1.0f);
        image_2.DOFade(0, 1.0f).onComplete = () =>
        {
            image_1.DOFade(1, 0);
        };
        
        yield return new WaitForSeconds(2.5f);
        
        
        text.text = storys[2];
        
        text.DOFade(1,1.0f);
        
        yield return new WaitForSeconds(1.0f);

        Transform sword = transform.Find("sword");
        // For each sword child: show it and fade it out over 0.12 s while image_1 snaps to 98%
        // size and scales back to full, one jolt per child.
        for (sbyte i = 0; i < sword.childCount; i++)
        {
            Image image = sword.GetChild(i).GetComponent<Image>();
            image.gameObject.SetActive(true);
            image.DOFade(0, 0.12f);
            image_1.transform.localScale = new Vector3(0.98f, 0.98f, 1);
            image_1.transform.DOScale(1, 0.12f);

            yield return new WaitForSeconds(0.12f);
        }
        
        yield return new WaitForSeconds(2.0f);
        
        // The next line fades in once the old one has faded out.
        text.DOFade(0,1.0f).onComplete = () =>
        {
            text.text = storys[3];
            text.DOFade(1, 1.0f);
        };
        image_1.DOFade(0, 1.0f);

        Image bossBg = transform.Find("bossBg").GetComponent<Image>();
        Image body = bossBg.transform.Find("body").GetComponent<Image>();
        Image eye = body.transform.Find("eye").GetComponent<Image>();

        yield return new WaitForSeconds(2.0f);
        
        // Seven yoyo loops of 0.1 s alternate in and out. With an odd count the eye ends fully
        // visible after 0.7 s.
        eye.DOFade(1, 0.1f).SetLoops(7, LoopType.Yoyo);
        
        yield return new WaitForSeconds(1.5f);
        
        bossBg.DOFade(1,1.5f);
        body.DOFade(1,1.5f);
        
        yield return new WaitForSeconds(2.0f);

        // Clearing the text first makes DOText type the line from empty over 2 s, with rich text
        // tags handled as tags.
        text.text = "";
        text.DOText(storys[4], 2,true);

        yield return new WaitForSeconds(3);
        
        text.text = "";
        text.DOText(storys[5], 1,true);

        yield return new WaitForSeconds(1.5f);

        // Setting alpha to 0 hides the typed line instantly so the next one can fade in.
        text.color = new Color(1,1,1,0);
        
        yield return new WaitForSeconds(0.5f);

        text.text = storys[6].Replace("\\n", "\n");

        text.DOFade(1, 1);
        
        yield return new WaitForSeconds(2);
        
        image_2.DOFade(1, 1);
        Image floor = transform.Find("floor").GetComponent<Image>();
        floor.DOFade(1, 1).onComplete = () => { text.color = new Color(1,1,1,0); };
        
        yield return new WaitForSeconds(2.5f);
        
        text.text = storys[7].Replace("\\n", "\n");

        text.DOFade(1, 1);
        
        yield return new WaitForSeconds(3);

        text.text = "";
        text.DOText(storys[8].Replace("\\n", "\n"), 3, true);   
        
        yield return new WaitForSeconds(4.0f);
        
        text.color = new Color(1,1,1,0);
        text.text = storys[9].Replace("\\n", "\n");
        text.DOFade(1, 1);
        
        yield return new WaitForSeconds(5.0f);
        
        OnClick();
    }

    void OnClick()
    {
        // Loads the game once: the sequence stops and the button takes no second tap.
        StopAllCoroutines();
        startGame.interactable = false;
        SceneManager.LoadSceneAsync("game");
    }
}
