using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bonus enemy that Manager summons over the boss. A tap within its stay grants the reward of its
/// type once; left alone, it leaves after stayTime seconds.
/// </summary>
public class BuffBoss : MonoBehaviour
{
    // The first four follow the slot order of Buff.SetBuffInfo: 0 atk, 1 aspd, 2 crystal,
    // 3 resistance.
    public enum Type
    {
        Atk,
        Aspd,
        Crystal,
        Resistance,
        Gold,
        Mxb
    }
    public Type type;
    // 停留时间
    const float stayTime = 10f;

    public void SetInfo(Type type, bool isSkill)
    {
        this.type = type;
        GetComponent<Button>().onClick.AddListener(OnClick);
        Destroy(gameObject, stayTime);
    }

    void OnClick()
    {
        Transform canvas = FindObjectOfType<Canvas>().transform;
        switch (type)
        {
            case Type.Gold:
                Manager.instace.Gold += Manager.instace.gemPanel.transform.Find("mask").GetComponent<GameReward>().GoldReward();
                break;
            case Type.Mxb:
                // The amount Fruit pays for a coin cell; the coins fly to the gem-panel button.
                Manager.instace.gemPanel.Mxb += GameReward.gemReward + 5;
                Instantiate(Resources.Load("Prefab/rewardMxbAnim", typeof(GameObject)), canvas);
                break;
            default:
                canvas.Find("buff").GetComponent<Buff>().SetBuffInfo((int)type, GameReward.buffTime, transform.position);
                break;
        }
        Destroy(gameObject);
    }
}
