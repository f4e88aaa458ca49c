/*
 * Holds the dragon companion's progress. Level and experience are stored in PlayerPrefs and
 * re-read on every access, and the stage name, attack, required experience and every bonus are
 * computed from the current level. Setting dragonExp turns surplus experience into level-ups
 * against a rising requirement. Each pair of bonuses shares a level threshold and a PlayerPrefs
 * choice key whose value, 1 or 2, picks which of the two applies; the bonus grows every three
 * levels above the threshold.
 */
using UnityEngine;

[System.Serializable]
public class Dragon
{
    private int _dragonLevel = 0;
    private string _dragonStage = string.Empty;
    private int _dragonExp = 0;
    private int _upgradeNeedExp = 0;

    /// <summary>
    /// Stage names, indexed by dragonStage.
    /// </summary>
    private string[] Stage = new string[4] { "孵化期", "幼年期", "成长期", "成年期" };

    /// <summary>
    /// Experience granted per block colour and for diamonds, adjustable in the Inspector.
    /// </summary>
    public int greenBlockAddExp = 50;
    public int blueBlockAddExp = 100;
    public int redBlockAddExp = 200;
    public int purpleBlockAddExp = 400;
    public int yellowBlockAddExp = 500;
    public int diamondsAddExp = 1000;
    
    /// <summary>
    /// Reads the saved level when one exists, so the field acts only as a fallback of 0 before the
    /// first save. Setting the level writes it through to PlayerPrefs at once.
    /// </summary>
    public int dragonLevel
    {
        get
        {
            if(PlayerPrefs.HasKey("dragonLevel"))
            {
                _dragonLevel = PlayerPrefs.GetInt("dragonLevel");
            }
            return _dragonLevel;
        }
        set
        {
            _dragonLevel = value;
            PlayerPrefs.SetInt("dragonLevel",_dragonLevel);
        }
    }

    public int dragonAttack
    {
        get
        {
            // Six attack points per level.
            return dragonLevel * 6;
        }
    }

    /// <summary>
    /// Levels map to stages in blocks of 15 that end on a multiple of 15. Level 0 gives index 0,
    /// levels 1 to 15 give 1, levels 16 to 30 give 2, and 31 or more clamp to 3.
    /// </summary>
    public string dragonStage
    {
        get
        {
            if(dragonLevel %15== 0)
            {
                _dragonStage = Stage[Mathf.Clamp(dragonLevel / 15, 0, Stage.Length - 1)];
            }
            else
            {
                _dragonStage = Stage[Mathf.Clamp(dragonLevel / 15 +1, 0, Stage.Length - 1)];
            }
            return _dragonStage;
        }
    }

    public int dragonExp
    {
        get
        {
            if (PlayerPrefs.HasKey("dragonExp"))
            {
                _dragonExp = PlayerPrefs.GetInt("dragonExp");
            }
            return _dragonExp;
        }
        set
        {
            // Each pass pays the current requirement and raises the level, which raises
            // upgradeNeedExp for the next pass. From level 0 with 450: 450 - 200 = 250 at level 1,
            // then 250 - 201 = 49 at level 2, and 49 is below 206, so 49 is stored. A remainder of
            // exactly zero ends the loop.
            while(value >= upgradeNeedExp)
            {
                value = value - upgradeNeedExp;
                dragonLevel ++;
                if(value <= 0)
                {
                    break;
                }
            }
            _dragonExp = value;
            // A negative amount takes back one level and stores that level's requirement plus the
            // deficit. At level 2, setting -10 gives level 1 with 201 - 10 = 191.
            if(value < 0)
            {
                dragonLevel--;
                _dragonExp = upgradeNeedExp + value;
            }
            PlayerPrefs.SetInt("dragonExp",_dragonExp);
        }
    }

    public int upgradeNeedExp
    {
        get
        {
            // The requirement is 200 plus the level to the power 2.6, truncated. Level 0 needs
            // 200, level 2 needs 206 and level 10 needs 598.
            _upgradeNeedExp = (int)(200 + (Mathf.Pow(dragonLevel, 2.6f)));
            return _upgradeNeedExp;
        }
    }
    
    /// <summary>
    /// 龙攻击力加成
    /// </summary>
    public float dragonAddMinAttack
    {
        get
        {
            // Integer division makes the bonus rise every three levels. A choice of 1 gives 0.02
            // at levels 4 to 6 and 0.06 at level 10.
            return (dragonLevel >= 4 && PlayerPrefs.HasKey("dragonAttackAddition") && PlayerPrefs.GetInt("dragonAttackAddition") == 1) ? (((dragonLevel - 4) / 3) * 0.02f + 0.02f) : 0;
        }
    } 
    /// <summary>
    /// 龙攻击力加成
    /// </summary>
    public float dragonAddMaxAttack
    {
        get
        {
            return (dragonLevel >= 4 && PlayerPrefs.HasKey("dragonAttackAddition") && PlayerPrefs.GetInt("dragonAttackAddition") == 2) ? (((dragonLevel - 4) / 3) * 0.015f + 0.015f) : 0;
        }
    } 
    /// <summary>
    /// 龙物品掉落率机率加成
    /// </summary>
    public float dragonAddGoodsDropPro
    {
        get
        {
            return (dragonLevel >= 8 && PlayerPrefs.HasKey("dragonDropProAddition") && PlayerPrefs.GetInt("dragonDropProAddition") == 1) ? (((dragonLevel - 8) / 3) * 0.02f + 0.02f) : 0;
        }
    } 
    /// <summary>
    /// 龙道具掉落几率加成
    /// </summary>
    public float dragonAddBuffsDropPro
    {
        get
        {
            return (dragonLevel >= 8 && PlayerPrefs.HasKey("dragonDropProAddition") && PlayerPrefs.GetInt("dragonDropProAddition") == 2) ? (((dragonLevel - 8)  / 3) * 0.02f + 0.01f) : 0;
        }
    } 
    /// <summary>
    /// 龙防御力加成
    /// </summary>
    public float dragonAddMinDefence
    {
        get
        {
            return (dragonLevel >= 12 && PlayerPrefs.HasKey("dragonDefenceAddition") && PlayerPrefs.GetInt("dragonDefenceAddition") == 1)?(((dragonLevel - 12) / 3) * 0.03f + 0.03f):0;
        }
    } 
    /// <summary>
    /// 龙防御力加成
    /// </summary>
    public float dragonAddMaxDefence
    {
        get
        {
            return (dragonLevel >= 12 && PlayerPrefs.HasKey("dragonDefenceAddition") && PlayerPrefs.GetInt("dragonDefenceAddition") == 2) ? (((dragonLevel - 12) / 3) * 0.015f + 0.015f) : 0;
        }
    } 
    /// <summary>
    /// 龙暴击率加成
    /// </summary>
    public float dragonAddCritPro
    {
        get
        {
            // Starts higher than the other bonuses: 1.3 at levels 20 to 22, then 1.63 at level 23.
            return (dragonLevel >= 20 && PlayerPrefs.HasKey("dragonCritAddition") && PlayerPrefs.GetInt("dragonCritAddition") == 1) ? (((dragonLevel - 20) / 3) * 0.33f + 1.3f) : 0;
        }
    } 
    /// <summary>
    /// 龙暴击伤害加成
    /// </summary>
    public float dragonAddCritDamage
    {
        get
        {
            return (dragonLevel >= 20 && PlayerPrefs.HasKey("dragonCritAddition") && PlayerPrefs.GetInt("dragonCritAddition") == 2) ? (((dragonLevel - 20) / 3) * 0.05f + 0.5f) : 0;
        }
    } 
    /// <summary>
    /// 龙药剂恢复加成
    /// </summary>
    public float dragonAddHpEffect
    {
        get
        {
            return (dragonLevel >= 24 && PlayerPrefs.HasKey("dragonEffectAddition") && PlayerPrefs.GetInt("dragonEffectAddition") == 1) ? (((dragonLevel - 24) / 3) * 0.2f + 0.5f) : 0;
        }
    } 
    /// <summary>
    /// 龙药剂恢复加成
    /// </summary>
    public float dragonAddMpEffect
    {
        get
        {
            return (dragonLevel >= 24 && PlayerPrefs.HasKey("dragonEffectAddition") && PlayerPrefs.GetInt("dragonEffectAddition") == 2) ? (((dragonLevel - 24) / 3) * 0.3f + 0.3f) : 0;
        }
    } 
    /// <summary>
    /// 角色无敌加成
    /// </summary>
    public float dragonAddHeroTransDur
    {
        get
        {
            return (dragonLevel >= 28 && PlayerPrefs.HasKey("dragonTransAddition") && PlayerPrefs.GetInt("dragonTransAddition") == 1) ? (((dragonLevel - 28) / 3) * 0.05f + 0.1f) : 0;
        }
    } 
    public float dragonAddEnergyRecovery
    {
        get
        {
            return (dragonLevel >= 28 && PlayerPrefs.HasKey("dragonTransAddition") && PlayerPrefs.GetInt("dragonTransAddition") == 2) ? (((dragonLevel - 28) / 3) * 0.1f + 0.3f) : 0;
        }
    } 
    /// <summary>
    /// 角色生命上限加成
    /// </summary>
    public float dragonAddHeroHpLimit
    {
        get
        {
            return (dragonLevel >= 36 && PlayerPrefs.HasKey("dragonLimitAddition") && PlayerPrefs.GetInt("dragonLimitAddition") == 1) ? (((dragonLevel - 36) / 3) * 0.4f + 0.4f) : 0;
        }
    } 
    /// <summary>
    /// 角色能量上限加成
    /// </summary>
    public float dragonAddHeroMpLimit
    {
        get
        {
            return (dragonLevel >= 36 && PlayerPrefs.HasKey("dragonLimitAddition") && PlayerPrefs.GetInt("dragonLimitAddition") == 2) ? (((dragonLevel - 36) / 3) * 0.2f + 0.2f) : 0;
        }
    }

    /// <summary>
    /// Kept only in memory, unlike level and experience.
    /// </summary>
    public int dragonSkillCD
    {
        get;
        set;
    }

}
