using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before leaving the game; Escape opens it (Manager.Update). Cancel hides the panel, confirm
/// quits the application, which saves through OnApplicationQuit.
/// </summary>
public class ExitPanel : MonoBehaviour
{
    Text confirmBtnText, cancelBtnText;

    void Awake()
    {
        confirmBtnText = transform.Find("confirmBtn/Text").GetComponent<Text>();
        cancelBtnText = transform.Find("cancelBtn/Text").GetComponent<Text>();
        transform.Find("confirmBtn").GetComponent<Button>().onClick.AddListener(() => { Application.Quit(); });
        transform.Find("cancelBtn").GetComponent<Button>().onClick.AddListener(() => { gameObject.SetActive(false); });
    }

    void OnEnable()
    {
        confirmBtnText.text = Manager.instace.baseLanguage[16];
        cancelBtnText.text = Manager.instace.baseLanguage[17];
    }
}
