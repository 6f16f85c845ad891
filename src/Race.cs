/// <summary>
/// Soldier and resistance races. The six plain races come first, as 0 to 5: they index the race
/// logos, the race names in rows 28 to 33 of the base language file and the giftAtkPercent_N /
/// giftAspd_N keys. Everything from common up shares the seventh logo and row 34.
/// </summary>
public enum Race
{
    Human,
    Ogre,
    Robot,
    Ghost,
    Ancient,
    Holy,
    common,
    Comb_0,
    Comb_1,
    Comb_2,
    Comb_3,
    Comb_4
}
