/*
 * Fills a scrollable list with one damage row per soldier and orders the rows by damage, largest
 * first. Init runs before each fill; it resets the colour alternation and, when there is no title,
 * destroys the old rows. SetList then runs once per soldier, and the sort happens on the call that
 * brings the row count up to the soldier count. With a title set, the rows are collected when the
 * panel is disabled and reused on the next fill instead of being created again.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OutlineListPanel : MonoBehaviour
{
    private Button closeBtn;
    private Text text;

    public string title;

    private Object _outlineGrid;
    private Transform content;

    /// <summary>
    /// Rows alternate between these two shades, starting with the first after each Init.
    /// </summary>
    private Color[] colors = new Color[2] { new Color(0.25f, 0.25f, 0.3f, 1f), new Color(0.3f, 0.3f, 0.4f, 1f) };
    private bool whichColor = true;

    private List<OutlineGrid> grids=new List<OutlineGrid>();

    /// <summary>
    /// Rows added during the current fill, kept until every soldier has one and the sort runs.
    /// </summary>
    List<OutlineGrid> randGrids = new List<OutlineGrid>();

    private void Awake()
    {
        closeBtn = transform.Find("bg/closeBtn").GetComponent<Button>();
        text = transform.Find("bg/Text").GetComponent<Text>();
        closeBtn.onClick.AddListener(() =>
        {
            // Deactivating after the shrink triggers OnDisable, which collects the rows for reuse
            // when a title is set.
            transform.DOScale(0, 0.3f).SetEase(Ease.InQuad).onComplete = () =>
            {
                gameObject.SetActive(false);
            };
        });
    }

    private void OnEnable()
    {
        if (string.IsNullOrEmpty(title))
        {
            text.text = Manager.instace.baseLanguage[51];
        }
        else
        {
            text.text = title;
        }
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.3f).SetEase(Ease.OutQuad);
    }

    /// <summary>
    /// 设置列表信息
    /// </summary>
    public void SetList(Sprite soldierSprite, string name, long damage)
    {
        if (_outlineGrid == null)
        {
            _outlineGrid = Resources.Load("Prefab/outlineGrid", typeof(Object));
        }
        OutlineGrid outlineGrid;
        // A pooled row is reused only when a title is set and a row is left over from the last
        // fill.
        if (string.IsNullOrEmpty(title) || grids.Count == 0)
        {
            outlineGrid = (Instantiate(_outlineGrid, content) as GameObject).GetComponent<OutlineGrid>();
        }
        else
        {
            outlineGrid = grids[0];
            grids.RemoveAt(0);
        }
        outlineGrid.SetInfo(whichColor ? colors[0] : colors[1], soldierSprite, name, damage);
        whichColor = !whichColor;

        randGrids.Add(outlineGrid);

        // Sorting waits for the last soldier, so SetList must be called exactly
        // soldierInfoItemList.Count times per fill.
        if (randGrids.Count == Manager.instace.soldierInfoItemList.Count)
        {
            // This is a bubble sort, largest damage first. Each swap also moves the lower row to
            // the higher row's sibling index. For adjacent rows this swaps them on screen too;
            // with damages 5 then 9, the list becomes 9, 5 and the row for 9 moves above.
            for (int i = 0; i < randGrids.Count; i++)
            {
                for (int j = 0; j < randGrids.Count - i - 1; j++)
                {
                    if (randGrids[j + 1].damage > randGrids[j].damage)
                    {
                        OutlineGrid temp = randGrids[j];
                        randGrids[j] = randGrids[j + 1];
                        randGrids[j + 1] = temp;
                        randGrids[j + 1].transform.SetSiblingIndex(randGrids[j].transform.GetSiblingIndex());
                    }
                }
            }
            // Clearing lets the next fill count its rows from zero.
            randGrids.Clear();
        }
    }

    public void Init()
    {
        whichColor = true;
        if (content==null) content = transform.Find("bg/view/content");
        if (string.IsNullOrEmpty(title))
        {
            for (int i = 0; i < content.childCount; i++)
            {
                           // Destroy takes effect after the current frame, so childCount stays
                           // fixed and every child in the loop is reached.
                           Destroy(content.GetChild(i).gameObject);
            }
        }
    }

    private void OnDisable()
    {
        if (!string.IsNullOrEmpty(title))
        {
            for (int i = 0; i < content.childCount; i++)
            {
                // Every current row is collected for reuse by the next titled fill.
                grids.Add(content.GetChild(i).GetComponent<OutlineGrid>());
            }
        }
    }


}
