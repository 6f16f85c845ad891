using UnityEngine;

public class Soldier {
	// ID
	private int _id;
	public int id { get {return _id;} set{_id = value;} }
	// 종족
	private Race _race;
	public Race race { get {return _race;} set {_race = value;} }
	// 이름
	private string _name;
	public string name { get {return _name;} set {_name = value;} }
    // 레벨
    public int lv {
        get {
            // Both upgrade stages are counted from 1, so the -1 makes a fresh unit level 1.
            // Example: atkLv 3 and aspdLv 2 give level 4.
            return atkLv + aspdLv - 1;
        }
    }
	// 공격력
	private int _atk;
	public int atk { get {return _atk;} set {_atk = value;} }
	// 공격력 강화 단계
	private int _atkLv;
	public int atkLv { get {return _atkLv;} set {_atkLv = value;} }
	// 공격 속도
	private float _aspd;
	public float aspd { get {return _aspd;} set{
		//최소 공격 속도가 0.2
		if(value < 0.2f){
			value = 0.2f;
		}
		_aspd = value;
	} }
	// 공격 속도 강화 단계
	private int _asdpLv;
	public int aspdLv { get {return _asdpLv;} set {_asdpLv = value;} }
	// 골드 추가율
	private float _goldRate;
	public float goldRate { get {return _goldRate;} set {_goldRate = value;} }
}
