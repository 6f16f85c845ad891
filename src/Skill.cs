/*
 * Skill holds a skill's name, unlock level and description as plain get/set properties. Skill_0
 * and Skill_1 are components that each own a separate Skill instance in a public field.
 */
using UnityEngine;

/// <summary>
/// 技能持有类
/// </summary>
public class Skill {

    private string _skillName;
    private int _openLv;    // 解锁等级
    private string _des;    // 描述

    /// <summary>
    /// 技能名称
    /// </summary>
    public string SkillName {
        get { return _skillName; }
        set { _skillName = value; }
    }

    /// <summary>
    /// 解锁等级
    /// </summary>
    public int OpenLv {
        get { return _openLv; }
        set { _openLv = value; }
    }

    /// <summary>
    /// 描述
    /// </summary>
    public string Des {
        get { return _des; }
        set { _des = value; }
    }
}

public class Skill_0 : MonoBehaviour {
    /// <summary>
    /// Each component instance creates its own Skill, so values set on one do not affect another.
    /// </summary>
    public Skill skill = new Skill();
}

public class Skill_1 : MonoBehaviour {
    public Skill skill = new Skill();
}
