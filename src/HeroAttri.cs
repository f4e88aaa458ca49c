/*
 * Holds one hero's saved progress and the combat numbers derived from it. Level, experience,
 * unlock state, and the weapon, armour and energy-stone levels and experience are kept in
 * PlayerPrefs under keys made of name plus a fixed suffix. Each getter re-reads its key on every
 * access and falls back to its backing field when the key is absent. Stats such as Hp, attack,
 * defence, crit and the equipment bonuses are recalculated from those levels on every read, so
 * nothing needs refreshing after an upgrade. Experience setters turn surplus experience into
 * levels before saving the remainder. name must be set, and different for each hero, before any of
 * this is used.
 */
using UnityEngine;

[System.Serializable]
public class HeroAttri 
{
    public HeroSkillInfo[] heroSkillInfos;//英雄技能信息
    public string heroName;

    bool _isUnlucked;
    /// <summary>
    /// True only when the saved int is 1; with no key it returns the last value assigned in this
    /// session, false by default.
    /// </summary>
    public bool isUnlucked
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "isUnlucked"))
            {
                _isUnlucked = PlayerPrefs.GetInt(name + "isUnlucked") == 1 ? true : false;
            }

            return _isUnlucked;
        }
        set
        {
            _isUnlucked = value;
            PlayerPrefs.SetInt(name + "isUnlucked", _isUnlucked ? 1 : 0);
        }
    }//是否解锁

    public int unluckExpend;//解锁英雄的花费
    public string name;//英雄英文名，用于保存本地数据库

    int _heroLevel;//英雄等级
    /// <summary>
    /// Without a saved key this stays 0 until set, unlike the equipment levels, which never go
    /// below 1.
    /// </summary>
    public int heroLevel
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "heroLevel"))
            {
                _heroLevel = PlayerPrefs.GetInt(name + "heroLevel");
            }

            return _heroLevel;
        }
        set
        {
            _heroLevel = value;
            PlayerPrefs.SetInt(name + "heroLevel", _heroLevel);
        }
    }

    int _currentExp;//当前经验
    public int currentExp
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "currentExp"))
            {
                _currentExp = PlayerPrefs.GetInt(name + "currentExp");
            }

            return _currentExp;
        }
        // Adds levels while value covers upgradeNeedExp, which is recomputed at each new level.
        // For example, at level 1 (needs 100), setting 250 gives level 2 with 150 left, because
        // level 2 needs 200. The loop also stops when value lands exactly on 0.
        set
        {
            while (value >= upgradeNeedExp)
            {
                value -= upgradeNeedExp;
                heroLevel++;
                if (value <= 0)
                {
                    break;
                }
            }

            _currentExp = value;
            // A negative value takes one level away and stores the shortfall against the lower
            // level's requirement, which is read after the decrement: at level 2, setting -30
            // leaves level 1 with 100 - 30 = 70.
            if (value < 0)
            {
                heroLevel--;
                _currentExp = upgradeNeedExp + value;
            }
            PlayerPrefs.SetInt(name + "currentExp", _currentExp);
        }
    }

    int _upgradeNeedExp;//升级所需经验
    public int upgradeNeedExp
    {
        get
        {
            // Floor of level² × (level − 1) / 50 + 100 × level, computed in float; level 1 gives
            // 100 and level 10 gives 100 × 9 / 50 + 1000 = 1018.
            _upgradeNeedExp = ((int)Mathf.Floor(Mathf.Pow(heroLevel, 2) * (heroLevel - 1) / 50 + 100 * heroLevel));
            return _upgradeNeedExp;
        }
    }

    int _hp;
    public int Hp
    {
        get
        {
            // 500 plus 10 per level, so level 0 gives 500.
            _hp = 500 + heroLevel * 10;
            return _hp;
        }
    }
    /// <summary>
    /// Same formula one level higher: heroLevel 5 gives 560, against an Hp of 550.
    /// </summary>
    public int LastLevelHp
    {
        get
        {
            return 500 + (heroLevel + 1) * 10;
        }
    }


    int _mp;
    /// <summary>
    /// Fixed at 100 at every level.
    /// </summary>
    public int Mp
    {
        get
        {
            _mp = 100;
            return _mp;
        }
    }

    int _defence;//防御力
    public int defence
    {
        get
        {
            // 2 per level; LastLevelDefense below gives the value at the next level.
            _defence = heroLevel * 2;
            return _defence;
        }
    }
    public int LastLevelDefense
    {
        get
        {
            return (heroLevel + 1) * 2;
        }
    }

    int _attack;//攻击力
    public int attack
    {
        get
        {
            // 4 per level; LastLevelAttack below gives the value at the next level.
            _attack = heroLevel * 4;
            return _attack;
        }
    }
    public int LastLevelAttack
    {
        get
        {
            return (heroLevel + 1) * 4;
        }
    }

    /// <summary>
    /// 最小攻击力
    /// </summary>
    public int minAttack
    {
        get
        {
            // Level attack plus the weapon bonus: hero level 5 with weapon level 2 at ratio 1
            // gives 20 + 14 = 34, and maxAttack gives 20 + 26 = 46.
            return attack + armMinAttack;
        }
    }


    /// <summary>
    /// 最大攻击
    /// </summary>
    public int maxAttack
    {
        get
        {
            return attack + armMaxAttack;
        }
    }

    /// <summary>
    /// 最小防御
    /// </summary>
    public int minDefence
    {
        get
        {
            // Hero level 5 with armour level 2 gives 10 + 6 = 16 here and 10 + 20 = 30 for
            // maxDefence.
            return defence + armorMinDefence;
        }
    }

    /// <summary>
    /// 最大防御
    /// </summary>
    public int maxDefence
    {
        get
        {
            return defence + armorMaxDefence;
        }
    }



    int _energyGridNum;//英雄最大能量格数
    public int energyGridNum
    {
        get
        {
            // Integer division adds one grid every 20 levels, clamped to 1..3: levels 0–19 give 1,
            // 20–39 give 2, and 40 and above give 3.
            _energyGridNum = heroLevel / 20 + 1;
            _energyGridNum = Mathf.Clamp(_energyGridNum, 1, 3);
            return _energyGridNum;
        }
    }
    public int LastLevelEnergyGridNum
    {
        get
        {
            // Grid count at heroLevel + 1, so level 19 reports 2.
            return Mathf.Clamp((heroLevel + 1) / 20 + 1, 1, 3);
        }
    }


    int _mpRecover;//英雄当前法力值恢复
    public int mpRecover
    {
        get
        {
            _mpRecover = 1;//英雄当前法力值恢复
            return _mpRecover;
        }
    }

    double _crit;//英雄暴击概率
    public double crit
    {
        get
        {
            // 0.049 plus 0.001 per level, with no upper limit: level 1 gives 0.05 and level 51
            // gives 0.1.
            _crit = 0.001 * heroLevel + 0.049;
            return _crit;
        }
    }

    public double LastLevelCrit
    {
        get
        {
            return 0.001 * (heroLevel + 1) + 0.049;
        }
    }

    double _critDamageMul;//暴击后伤害倍数
    public double critDamageMul
    {
        get
        {
            _critDamageMul = 1.5;//暴击后伤害倍数
            return _critDamageMul;
        }
    }
    double _energyAcSpeed;//英雄当前能量的获得速度
    public double energyAcSpeed
    {
        get
        {
            _energyAcSpeed = 0.29f;//英雄当前能量的获得速度
            return _energyAcSpeed;
        }
    }

    int _energyExpendSpeed;//技能消耗能量格的速度
    public int energyExpendSpeed
    {
        get
        {
            _energyExpendSpeed = 5;//技能消耗能量格的速度	英雄一次技能使用，需要消耗几个能量格=_energyExpendSpeed；
            return _energyExpendSpeed;
        }
    }

    public string armDetail = string.Empty;//途径
    /// <summary>
    /// Multipliers applied to the matching equipment formulas before truncation to int. They
    /// default to 1 and are plain fields, so PlayerPrefs does not keep them.
    /// </summary>
    public double minDefenceUpRatio = 1;
    public double maxDefenceUpRatio = 1;
    public double minAttackUpRatio = 1;
    public double maxAttackUpRatio = 1;
    public double energyUpRatio = 1;

    int _energyStoneHp;//能晶体hp
    public int energyStoneHp
    {
        get
        {
            // (100 + 50 per stone level above 1) × energyUpRatio, truncated: level 3 at ratio 1.2
            // gives 200 × 1.2 = 240.
            _energyStoneHp = (int)((100 + (energyStoneLevel - 1) * 50) * energyUpRatio);
            return _energyStoneHp;
        }
    }

    int _armMinAttack;//武器最小攻击
    public int armMinAttack
    {
        get
        {
            // (10 + 4 per weapon level above 1) × minAttackUpRatio, so level 3 gives 18; min and
            // max use separate ratios.
            _armMinAttack = (int)((10 + (armLevel - 1) * 4) * minAttackUpRatio);
            return _armMinAttack;
        }
    }

    int _armMaxAttack;//武器最大攻击
    public int armMaxAttack
    {
        get
        {
            // (18 + 8 per level above 1), so level 3 gives 34 at ratio 1.
            _armMaxAttack = (int)((18 + (armLevel - 1) * 8) * maxAttackUpRatio);
            return _armMaxAttack;
        }
    }

    int _armorMinDefence;//护甲最小防御
    public int armorMinDefence
    {
        get
        {
            // (4 + 2 per armour level above 1), so level 3 gives 8.
            _armorMinDefence = (int)((4 + (armorLevel - 1) * 2) * minDefenceUpRatio);
            return _armorMinDefence;
        }
    }


    int _armorMaxDefence;//护甲最大防御
    public int armorMaxDefence
    {
        get
        {
            // (12 + 8 per level above 1), so level 3 gives 28.
            _armorMaxDefence = (int)((12 + (armorLevel - 1) * 8) * maxDefenceUpRatio);
            return _armorMaxDefence;
        }
    }

    int _energyStoneExp;//当前的能晶体经验
    public int energyStoneExp
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "energyStoneExp"))
            {
                _energyStoneExp = PlayerPrefs.GetInt(name + "energyStoneExp");
            }

            return _energyStoneExp;
        }
        set
        {
            // A negative value is ignored and leaves the stored experience unchanged.
            if (value < 0)
                return;
            // Each pass spends the cost at the current stone level and raises the level, which is
            // saved at once and raises the next cost. From level 1 a value of 4 spends 1 (level
            // 2), then 2 (level 3, cost 3), leaving 1. The zero check keeps the loop from running
            // endlessly if a cost ever came out as 0.
            while (value >= energyUpNeedExp && energyUpNeedExp != 0)
            {
                value = value - energyUpNeedExp;
                energyStoneLevel++;
            }

            _energyStoneExp = value;
            PlayerPrefs.SetInt(name + "energyStoneExp", _energyStoneExp);


        }
    }

    int _energyUpNeedExp;//升级所需经验
    public int energyUpNeedExp
    {
        get
        {
            // (int) level^1.25: level 1 costs 1, level 2 costs 2 and level 3 costs 3.
            _energyUpNeedExp = ((int)(Mathf.Pow(energyStoneLevel, 1.25f)));
            return _energyUpNeedExp;
        }
    }

    int _energyUpExpendCoin;//经验升级花费的金币
    public int energyUpExpendCoin
    {
        get
        {
            // 15 + (4 + level)^2.2, truncated: level 1 gives 15 + 34.49 = 49.
            _energyUpExpendCoin = ((int)(15 + Mathf.Pow(4 + energyStoneLevel, 2.2f)));
            return _energyUpExpendCoin;
        }
    }

    int _energyStoneLevel;
    public int energyStoneLevel
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "energyStoneLevel"))
            {
                _energyStoneLevel = PlayerPrefs.GetInt(name + "energyStoneLevel");
            }

            // Never below 1, so a stone with no saved level counts as level 1 and the (level − 1)
            // terms in the bonus formulas start at 0.
            return Mathf.Max(1, _energyStoneLevel);
        }
        set
        {
            _energyStoneLevel = Mathf.Max(1, value);
            PlayerPrefs.SetInt(name + "energyStoneLevel", _energyStoneLevel);
        }
    }


    int _armExp;//当前的武器经验
    public int armExp
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "armExp"))
            {
                _armExp = PlayerPrefs.GetInt(name + "armExp");
            }

            return _armExp;
        }
        set
        {
            if (value < 0)
                return;
            // Same conversion as energyStoneExp, priced by armUpNeedExp and raising armLevel.
            while (value >= armUpNeedExp && armUpNeedExp != 0)
            {
                value = value - armUpNeedExp;
                armLevel++;
            }

            _armExp = value;
            PlayerPrefs.SetInt(name + "armExp", _armExp);
        }
    }

    int _armUpNeedExp;//升级所需经验
    public int armUpNeedExp
    {
        get
        {
            // 1 + level^1.5, truncated: level 1 needs 2 and level 4 needs 9.
            _armUpNeedExp = ((int)(1 + Mathf.Pow(armLevel, 1.5f)));
            return _armUpNeedExp;
        }
    }

    int _armUpExpendCoin;//经验升级花费的金币
    public int armUpExpendCoin
    {
        get
        {
            // 10 + (5 + level)^2.5, truncated: level 1 gives 10 + 88.18 = 98.
            _armUpExpendCoin = ((int)(10 + Mathf.Pow(5 + armLevel, 2.5f)));
            return _armUpExpendCoin;
        }
    }

    int _armLevel;
    public int armLevel
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "armLevel"))
            {
                _armLevel = PlayerPrefs.GetInt(name + "armLevel");
            }

            // Clamped to at least 1, like the energy stone level.
            return Mathf.Max(1, _armLevel);
        }
        set
        {
            _armLevel = Mathf.Max(1, value);
            PlayerPrefs.SetInt(name + "armLevel", _armLevel);
        }
    }


    int _armorExp;//当前的护甲经验
    public int armorExp
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "armorExp"))
            {
                _armorExp = PlayerPrefs.GetInt(name + "armorExp");
            }

            return _armorExp;
        }
        set
        {
            if (value < 0)
                return;
            // Same conversion as armExp, priced by armorUpNeedExp and raising armorLevel.
            while (value >= armorUpNeedExp && armorUpNeedExp != 0)
            {
                value = value - armorUpNeedExp;
                armorLevel++;
            }

            _armorExp = value;
            PlayerPrefs.SetInt(name + "armorExp", _armorExp);
        }
    }

    int _armorUpNeedExp;//升级所需经验
    public int armorUpNeedExp
    {
        get
        {
            // Same curve as the energy stone: level 1 needs 1 and level 2 needs 2.
            _armorUpNeedExp = ((int)(Mathf.Pow(armorLevel, 1.25f)));
            return _armorUpNeedExp;
        }
    }

    int _armorUpExpendCoin;//升级花费的金币
    public int armorUpExpendCoin
    {
        get
        {
            // 15 + (4 + level)^2.1, truncated: level 1 gives 15 + 29.37 = 44.
            _armorUpExpendCoin = ((int)(15 + Mathf.Pow(4 + armorLevel, 2.1f)));
            return _armorUpExpendCoin;
        }
    }

    int _armorLevel;
    public int armorLevel
    {
        get
        {
            if (PlayerPrefs.HasKey(name + "armorLevel"))
            {
                _armorLevel = PlayerPrefs.GetInt(name + "armorLevel");
            }

            // Clamped to at least 1 on both read and write.
            return Mathf.Max(1, _armorLevel);
        }
        set
        {
            _armorLevel = Mathf.Max(1, value);
            PlayerPrefs.SetInt(name + "armorLevel", _armorLevel);
        }
    }

}
