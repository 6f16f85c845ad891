/*
 * Runs four timed buffs: attack, attack speed, crystal production and a cut to boss resistance.
 * Each buff has an icon whose radial fill drains as its time runs out. SetBuffInfo starts or
 * extends a buff, applies its bonus to the Manager's soldiers, crystal panel or boss, and calls
 * BuffSort to show the icon, repack the visible icons into the front slots and fly a BuffAnim
 * effect to it. Update counts each timer down and, at zero, hides the icon through BuffSort and
 * takes back exactly what was added. Holding an icon shows a text dialog beside it until release
 * or expiry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Buff : MonoBehaviour
{
    private Image[] images = new Image[4];                      // 显示buff图片
    private Vector2[] buffPos = new Vector2[4];                 // buff图片位置
    /// <summary>
    /// Kept in order of activation, so element i is placed at slot buffPos[i].
    /// </summary>
    private List<RectTransform> buffList = new List<RectTransform>(); // 已有buff图片

    // 按下图片弹出的文字
    private EventTrigger atkTrigger;
    private EventTrigger aspdTrigger;
    private EventTrigger resistanceTrigger;
    private EventTrigger crystalTrigger;
    private RectTransform dialogRect;
    private Text text;                    // 文字
    private Vector2 dialogOffset = new Vector2(180, 79);  // 文字位置偏移,图片中心到文字要移动这么多

    // 保存数值
    private List<SoldierInfoItem> atkBuffList = new List<SoldierInfoItem>();
    private List<long> atkBuffValueList = new List<long>();          // 从上面一行一对一保存
    private List<SoldierInfoItem> aspdBuffList = new List<SoldierInfoItem>();
    /// <summary>
    /// Six production values captured at the first crystal activation, in the order power, spirit,
    /// reality, soul, time, space; an empty list means no crystal bonus is applied.
    /// </summary>
    private List<int> crystalBuff = new List<int>();
    /// <summary>
    /// Boss ID and the per-entry amounts removed from that boss, so expiry can add them back.
    /// </summary>
    private Resistance resistanceValue = new Resistance();

    // 计时器
    private float atk_time, aspd_time, crystal_time, resistance_time;
    /// <summary>
    /// Each *_time is the full duration from the last activation and serves as the fill
    /// denominator; each *_timer is the time left, counting down in Update, and a value above zero
    /// means that buff is active.
    /// </summary>
    private float atk_timer, aspd_timer, crystal_timer, resistance_timer;

    // 显示
    private const float atkPercent = 2f;                  // 乘面板攻击力，加给具体角色
    private const float aspd = 0.5f;                      // 加给具体角色的攻速
    private const float resistance = 0.5f;                // 当前boss抗性减少的比例
    private bool atkPress, aspdPress, crystalPress, resistancePress;  // 正在显示文字，当时间结束需要关闭文字

    private BuffAnim buffAnim;
    private struct Resistance
    {
        public string bossID;
        public List<float> resistanceValues;
    }
    /// <summary>
    /// Makes a re-activation while active only extend the time, so the boss values are not halved
    /// twice.
    /// </summary>
    private bool existResistanceBuff;

    /// <summary>
    /// Finds the children by name, records the icon slots and wires each icon's
    /// PointerDown/PointerUp to show and hide the shared dialog.
    /// </summary>
    private void Awake()
    {
        images[0] = transform.Find("atkImage").GetComponent<Image>();
        images[1] = transform.Find("aspdImage").GetComponent<Image>();
        images[2] = transform.Find("crystalImage").GetComponent<Image>();
        images[3] = transform.Find("resistanceImage").GetComponent<Image>();

        atkTrigger = images[0].transform.Find("buff_atk").GetComponent<EventTrigger>();
        aspdTrigger = images[1].transform.Find("buff_aspd").GetComponent<EventTrigger>();
        crystalTrigger = images[2].transform.Find("buff_crystal").GetComponent<EventTrigger>();
        resistanceTrigger = images[3].transform.Find("buff_resistance").GetComponent<EventTrigger>();

        dialogRect = transform.Find("dialog").GetComponent<RectTransform>();
        text = dialogRect.Find("Text").GetComponent<Text>();

        buffAnim = transform.parent.Find("buffAnim").GetComponent<BuffAnim>();

        for (sbyte i = 0; i < images.Length; i++)
        {
            // Recorded before BuffSort moves anything, so the slots keep the editor layout order
            // of images 0..3.
            buffPos[i] = images[i].rectTransform.anchoredPosition;
        }

        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        EventTrigger.Entry entry3 = new EventTrigger.Entry();
        EventTrigger.Entry entry4 = new EventTrigger.Entry();
        EventTrigger.Entry entry5 = new EventTrigger.Entry();
        EventTrigger.Entry entry6 = new EventTrigger.Entry();
        EventTrigger.Entry entry7 = new EventTrigger.Entry();
        EventTrigger.Entry entry8 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerDown;
        entry2.eventID = EventTriggerType.PointerUp;
        entry3.eventID = EventTriggerType.PointerDown;
        entry4.eventID = EventTriggerType.PointerUp;
        entry5.eventID = EventTriggerType.PointerDown;
        entry6.eventID = EventTriggerType.PointerUp;
        entry7.eventID = EventTriggerType.PointerDown;
        entry8.eventID = EventTriggerType.PointerUp;
        entry1.callback.AddListener(OnAtkDown);
        entry2.callback.AddListener(OnAtkUp);
        atkTrigger.triggers.Add(entry1);
        atkTrigger.triggers.Add(entry2);
        aspdTrigger.triggers.Add(entry3);
        aspdTrigger.triggers.Add(entry4);
        entry4.callback.AddListener(OnAspdUp);
        entry3.callback.AddListener(OnAspdDown);
        crystalTrigger.triggers.Add(entry5);
        crystalTrigger.triggers.Add(entry6);
        entry5.callback.AddListener(OnCrystalDown);
        entry6.callback.AddListener(OnCrystalUp);
        resistanceTrigger.triggers.Add(entry7);
        resistanceTrigger.triggers.Add(entry8);
        entry7.callback.AddListener(OnResistanceDown);
        entry8.callback.AddListener(OnResistanceUp);
    }

    private void OnAtkDown(BaseEventData baseEventData)
    {
        // Fills a localized template; [time] shows the full duration of the last activation, not
        // the time left; atkPercent 2 gives "200%".
        text.text = Manager.instace.baseLanguage[52]
            .Replace("[value]", ((int)atkPercent * 100) + "%")
            .Replace("[time]", atk_time.ToString());
        dialogRect.anchoredPosition = images[0].rectTransform.anchoredPosition + dialogOffset;
        dialogRect.gameObject.SetActive(true);
        // Lets Update close the dialog if this buff runs out while the icon is still held.
        atkPress = true;
    }
    private void OnAtkUp(BaseEventData baseEventData)
    {
        dialogRect.gameObject.SetActive(false);
        atkPress = false;
    }
    private void OnAspdDown(BaseEventData baseEventData)
    {
        text.text = Manager.instace.baseLanguage[53]
            .Replace("[value]", aspd.ToString())
            .Replace("[time]", aspd_time.ToString());
        dialogRect.anchoredPosition = images[1].rectTransform.anchoredPosition + dialogOffset;
        dialogRect.gameObject.SetActive(true);
        aspdPress = true;
    }
    private void OnAspdUp(BaseEventData baseEventData)
    {
        dialogRect.gameObject.SetActive(false);
        aspdPress = false;
    }
    private void OnCrystalDown(BaseEventData baseEventData)
    {
        text.text = Manager.instace.baseLanguage[54].Replace("[time]", crystal_time.ToString());
        dialogRect.anchoredPosition = images[2].rectTransform.anchoredPosition + dialogOffset;
        dialogRect.gameObject.SetActive(true);
        crystalPress = true;
    }
    private void OnCrystalUp(BaseEventData baseEventData)
    {
        dialogRect.gameObject.SetActive(false);
        crystalPress = false;
    }
    private void OnResistanceDown(BaseEventData baseEventData)
    {
        // resistance 0.5 becomes (int)50, shown as "50%".
        text.text = Manager.instace.baseLanguage[55]
            .Replace("[value]", ((int)(resistance * 100)) + "%")
            .Replace("[time]", resistance_time.ToString());
        dialogRect.anchoredPosition = images[3].rectTransform.anchoredPosition + dialogOffset;
        dialogRect.gameObject.SetActive(true);
        resistancePress = true;
    }
    private void OnResistanceUp(BaseEventData baseEventData)
    {
        dialogRect.gameObject.SetActive(false);
        resistancePress = false;
    }

    /// <summary>
    /// 显示buff
    /// </summary>
    private void BuffSort(int buffIndex, bool isShow, Vector3 rewardImagePos)
    {
        // An icon that is already visible only replays the fly-in to its current place and leaves
        // the layout untouched.
        if (isShow)
        {
            if (images[buffIndex].gameObject.activeSelf)
            {
                buffAnim.PlayAnim(buffIndex, rewardImagePos, images[buffIndex].transform.position);
                return;
            }
            images[buffIndex].gameObject.SetActive(true);
            buffList.Add(images[buffIndex].rectTransform);
        }
        else
        {
            images[buffIndex].gameObject.SetActive(false);
            buffList.Remove(images[buffIndex].rectTransform);
        }
        // 对buffList排序
        for (sbyte i = 0; i < buffList.Count; i++)
        {
            // Repacks in activation order: with aspd then resistance active, aspd sits at
            // buffPos[0] and resistance at buffPos[1]; removing aspd moves resistance to slot 0.
            buffList[i].anchoredPosition = buffPos[i];
        }

        // 动画
        if (isShow)
        {
            // The icon just added is last in buffList, so the effect flies to its slot after
            // repacking.
            buffAnim.PlayAnim(buffIndex, rewardImagePos, buffList[buffList.Count - 1].position);
        }
    }

    /// <summary>
    /// 设置图片显示状态 并赋值buff
    /// </summary>
    /// <param name="buffIndex">buff序号 0atk,1aspd,2crystal,3resistance</param>
    /// <param name="keepTime">buff持续时间</param>
    /// <param name="rewardImagePos">动画起点</param>
    public void SetBuffInfo(int buffIndex, float keepTime, Vector3 rewardImagePos)
    {
        if (buffIndex == 0)
        {
            // Time left is added to the new duration and rounded: 3.4 s left plus keepTime 10
            // gives 13, so both fields become 13 and the fill restarts full.
            atk_timer = atk_time = Mathf.RoundToInt(keepTime + atk_timer);
            BuffSort(0, true, rewardImagePos);
            // buff数值
            for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
            {
                // Soldiers already buffed are skipped, so a repeat activation only extends the
                // time, while soldiers added to the list since then get the bonus now.
                if (!atkBuffList.Contains(Manager.instace.soldierInfoItemList[i]))
                {
                    // The bonus is twice the current PanelAtk (150 adds 300), and it is stored in
                    // the parallel list so expiry removes that same amount.
                    long atkBuffValue = (long)(Manager.instace.soldierInfoItemList[i].PanelAtk * atkPercent);
                    Manager.instace.soldierInfoItemList[i].BuffAtk += atkBuffValue;
                    atkBuffList.Add(Manager.instace.soldierInfoItemList[i]);
                    atkBuffValueList.Add(atkBuffValue);
                }
            }
        }
        else if (buffIndex == 1)
        {
            aspd_timer = aspd_time = Mathf.RoundToInt(keepTime + aspd_timer);
            BuffSort(1, true, rewardImagePos);
            for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
            {
                if (!aspdBuffList.Contains(Manager.instace.soldierInfoItemList[i]))
                {
                    // A fixed 0.5 is added once per soldier and removed once on expiry.
                    Manager.instace.soldierInfoItemList[i].BuffAspd += aspd;
                    aspdBuffList.Add(Manager.instace.soldierInfoItemList[i]);
                }
            }
        }
        else if (buffIndex == 2)
        {
            crystal_timer = crystal_time = Mathf.RoundToInt(keepTime + crystal_timer);
            BuffSort(2, true, rewardImagePos);
            // Only the first activation captures and adds production; an extension keeps that
            // capture and adds nothing more.
            if (crystalBuff.Count == 0)
            {
                crystalBuff.Add(Manager.instace.crystalPanel.PowerProduce);
                crystalBuff.Add(Manager.instace.crystalPanel.SpiritProduce);
                crystalBuff.Add(Manager.instace.crystalPanel.RealityProduce);
                crystalBuff.Add(Manager.instace.crystalPanel.SoulProduce);
                crystalBuff.Add(Manager.instace.crystalPanel.TimeProduce);
                crystalBuff.Add(Manager.instace.crystalPanel.SpaceProduce);
                Manager.instace.crystalPanel.powerBuff += crystalBuff[0];
                Manager.instace.crystalPanel.spiritBuff += crystalBuff[1];
                Manager.instace.crystalPanel.realityBuff += crystalBuff[2];
                Manager.instace.crystalPanel.soulBuff += crystalBuff[3];
                Manager.instace.crystalPanel.timeBuff += crystalBuff[4];
                Manager.instace.crystalPanel.spaceBuff += crystalBuff[5];
            }
        }
        else if (buffIndex == 3)
        {
            resistance_timer = resistance_time = Mathf.RoundToInt(keepTime + resistance_timer);
            BuffSort(3, true, rewardImagePos);
            if(!existResistanceBuff)
            {
                resistanceValue.bossID = Manager.instace.boss.bossID;
                if(resistanceValue.resistanceValues == null)
                    resistanceValue.resistanceValues = new List<float>();
                for (sbyte i = 0; i < Manager.instace.boss.resistanceValue.Count; i++)
                {
                    // Each entry loses half its value: 40 becomes 20, and the removed 20 is saved
                    // at the same index.
                    float temp = Manager.instace.boss.resistanceValue[i] * resistance;
                    Manager.instace.boss.resistanceValue[i] -= temp;
                    resistanceValue.resistanceValues.Add(temp);
                }
                existResistanceBuff = true;
            }
        }
    }

    private void Update()
    {
        // Each buff counts down on its own; a timer at 0 is skipped.
        if (atk_timer > 0)
        {
            atk_timer -= Time.deltaTime;
            images[0].fillAmount = atk_timer / atk_time;
            // Unity clamps fillAmount to 0..1, so once the timer reaches or passes zero the fill
            // reads 0 and the buff ends; the timer is then set to 0 so it stops ticking.
            if (images[0].fillAmount == 0)
            {
                atk_timer = 0;
                // 删除加成
                BuffSort(0, false, Vector3.zero);
                for (int i = 0; i < atkBuffList.Count; i++)
                {
                    // atkBuffValueList lines up index for index with atkBuffList, so each soldier
                    // loses exactly what it gained.
                    atkBuffList[i].BuffAtk -= atkBuffValueList[i];
                }
                atkBuffList.Clear();
                atkBuffValueList.Clear();
                if (atkPress)
                    dialogRect.gameObject.SetActive(false);
            }
        }
        if (aspd_timer > 0)
        {
            aspd_timer -= Time.deltaTime;
            images[1].fillAmount = aspd_timer / aspd_time;
            if (images[1].fillAmount == 0)
            {
                aspd_timer = 0;
                BuffSort(1, false, Vector3.zero);
                // 删除加成
                for (int i = 0; i < aspdBuffList.Count; i++)
                {
                    aspdBuffList[i].BuffAspd -= aspd;
                }
                aspdBuffList.Clear();
                if (aspdPress)
                    dialogRect.gameObject.SetActive(false);
            }
        }
        if (crystal_timer > 0)
        {
            crystal_timer -= Time.deltaTime;
            images[2].fillAmount = crystal_timer / crystal_time;
            if (images[2].fillAmount == 0)
            {
                crystal_timer = 0;
                BuffSort(2, false, Vector3.zero);
                // Subtracts the same six captured values added at the first activation.
                Manager.instace.crystalPanel.powerBuff -= crystalBuff[0];
                Manager.instace.crystalPanel.spiritBuff -= crystalBuff[1];
                Manager.instace.crystalPanel.realityBuff -= crystalBuff[2];
                Manager.instace.crystalPanel.soulBuff -= crystalBuff[3];
                Manager.instace.crystalPanel.timeBuff -= crystalBuff[4];
                Manager.instace.crystalPanel.spaceBuff -= crystalBuff[5];
                crystalBuff.Clear();
                if (crystalPress)
                    dialogRect.gameObject.SetActive(false);
            }
        }
        if (resistance_timer > 0)
        {
            resistance_timer -= Time.deltaTime;
            images[3].fillAmount = resistance_timer / resistance_time;
            if (images[3].fillAmount == 0)
            {
                resistance_timer = 0;
                BuffSort(3, false, Vector3.zero);
                // The saved amounts go back only if the same boss is still current; for another
                // boss they are dropped, since that boss was never reduced.
                if(Manager.instace.boss.bossID == resistanceValue.bossID)
                {
                    for (sbyte i = 0; i < Manager.instace.boss.resistanceValue.Count; i++)
                    {
                        Manager.instace.boss.resistanceValue[i] += resistanceValue.resistanceValues[i];
                    }
                }
                // Cleared because activation appends to this list rather than overwriting it.
                resistanceValue.resistanceValues.Clear();
                existResistanceBuff = false;
                if (resistancePress)
                    dialogRect.gameObject.SetActive(false);
            }
        }
    }
}
