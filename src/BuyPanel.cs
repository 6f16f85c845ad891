using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shop where soldiers are bought: one row per soldier base value, row i for soldier id i, in the
/// order Manager.ShowBuySoliderRedPoint reads them.
/// </summary>
public class BuyPanel : MonoBehaviour
{
    public List<SoldierItem> soldierItemList = new List<SoldierItem>();

    void Awake()
    {
        Transform content = transform.Find("scroll/content");
        Object obj_soldierItem = Resources.Load("Prefab/soldierItem", typeof(Object));
        for (int i = 0; i < Manager.instace.soldierBaseValue.Length; i++)
        {
            SoldierItem soldierItem = (Instantiate(obj_soldierItem, content) as GameObject).GetComponent<SoldierItem>();
            soldierItem.name = "soldierItem_" + i;
            soldierItem.SetInfo(i);
            soldierItemList.Add(soldierItem);
        }
    }

    void Start()
    {
        // Manager.Start opens the panel only so that the rows exist before the red-point check
        // first runs; it starts hidden like GemPanel.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Labels follow the current language, so every row is redrawn when the panel opens.
        for (int i = 0; i < soldierItemList.Count; i++)
        {
            soldierItemList[i].Refresh();
        }
    }
}
