/// <summary>
/// Holds constant tuning values for the economy: growth factors for upgrade costs, attack speed and
/// crit values, gift bonus percentages and limits, and caps for currency, level and production.
/// Because they are const fields, each value is compiled into every place that reads it.
/// </summary>
public class LIM
{
    public const float upLvGold = 1.092f;//英雄升级消耗的金币是当前价格增加9%
    public const float upLvGold_1 = 1.097f;
    public const float upLvCrystal = 1.04f;//开启宠物位4%
    public const float upLvAltarGold = 1.07f;//宠物升级消耗金币是当前价格7%
    public const float upLvAltarCrystal = 1.04f;//英雄升级魂晶 4
    public const float aspd = 0.2f;//英雄每升一级增加 攻击速度0.2秒
    public const int crit = 2;//暴击倍数
    public const float starRewardAtkPercent = 0.5f;//领取星星奖励 增加50%攻击力
    public const float giftAtkPercent = 0.03f;//分享、观看广告 增加3%攻击力
    public const float giftAspd = 0.02f;//分享、观看广告 增加2%攻速
    public const float giftCrystalPercent = 0.05f;//分享、观看广告 增加5%魂晶获取
    public const float giftGoldRate = 0.005f;//分享、观看广告 增加0.5%金币获取
    public const int giftLimit = 100;
    public const int giftLimitUp = 10;//每分享或看一次广告 增加limit上限 1次，总共10次
    public const long longMax = 9000000000000000000;//long类型的上限
    public const long crystalMax = 900000000000000;//9*10^14 魂晶获取的上限
    public const int crystalProduceMax = 1000000;//每秒获取魂晶的上限
    public const int lvMax = 500;//可升级的最高等级
    public const int lvLimitUp = 50;//看视频/分享增加可升等级
}
