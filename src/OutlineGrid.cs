/*
 * Shows one row of the offline damage list: background colour, soldier sprite, name and formatted
 * damage. The raw damage is kept in a public field so the list can sort its rows. The child
 * widgets are looked up on the first SetInfo call.
 */
using UnityEngine;
using UnityEngine.UI;
public class OutlineGrid : MonoBehaviour
{
    private Image bg;
    private Image soldierImage;
    private Text nameText;
    private Text damageText;

    /// <summary>
    /// Unformatted value that OutlineListPanel compares when it orders the rows.
    /// </summary>
    public long damage;

    public void SetInfo(Color bgColor, Sprite soldierSprite, string name, long damage)
    {
        if (bg == null)
        {
            bg = GetComponent<Image>();
            soldierImage = transform.Find("soldierImage").GetComponent<Image>();
            nameText = transform.Find("nameText").GetComponent<Text>();
            damageText = transform.Find("damageText").GetComponent<Text>();
        }
        bg.color = bgColor;
        soldierImage.sprite = soldierSprite;
        soldierImage.SetNativeSize();
        nameText.text = name;
        damageText.text = Manager.instace.NumShow(damage.ToString());
        this.damage = damage;
    }



}
