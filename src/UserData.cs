/*
 * Player progress and currency stored through PlayerPrefs. Each property getter reloads its
 * backing field from its own key when that key exists and otherwise returns the field's current
 * value. Each setter writes the field and the key together. Booleans are stored as 1 or 0.
 * Inspector or default values in the backing fields only count until a key is first written. Power
 * is capped at 18 on set. The experience grant amounts and the object fields at the top are plain
 * fields with no key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家个人数据（可持久化）
/// </summary>
[System.Serializable]
public class UserData
{
    /// <summary>
    /// fieryDragon, chapters, missions and tips are ordinary serialized fields with no PlayerPrefs
    /// key, so they hold whatever the serializer or a caller assigns.
    /// </summary>
    [Header("小火龙信息")]
    public Dragon fieryDragon;
    [Header("章节信息")]
    public Chapter[] chapters;
    [Header("任务信息")]
    public Mission[] missions;
    [Header("提示信息")]
    public Tip[] tips;
    [Header("英雄数据")]
    public Dictionary<string, HeroAttri> heroes = new Dictionary<string, HeroAttri>();
    [Header("携带的火龙技能")]
    [SerializeField]
    private int _dragonSkill;
    public int dragonSkill
    {
        // The key is read on every get, so a value stored under dragonSkill by any other code wins
        // over the field.
        get
        {

            if (PlayerPrefs.HasKey("dragonSkill"))
            {
                _dragonSkill = PlayerPrefs.GetInt("dragonSkill");
            }
            return _dragonSkill;
        }
        set
        {
            this._dragonSkill = value;
            // The field and the key are written together, so the next get returns the same value
            // whether or not it finds the key.
            PlayerPrefs.SetInt("dragonSkill", _dragonSkill);
        }
    }

    [Header("玩家金币数量")]
    [SerializeField]
    private int _userCoinCount;
    /// <summary>
    /// Accepts any int, negatives included; the setter neither clamps nor checks the value.
    /// </summary>
    public int userCoinCount
    {
        get
        {

            if (PlayerPrefs.HasKey("userCoinCount"))
            {
                _userCoinCount = PlayerPrefs.GetInt("userCoinCount");
            }
            return _userCoinCount;
        }
        set
        {
            this._userCoinCount = value;
            PlayerPrefs.SetInt("userCoinCount", _userCoinCount);
        }
    }






    /// <summary>
    /// These backing fields are not serialized, so before their keys exist the getters return 0.
    /// </summary>
    private int _userPower;
    private int _getCoinByAdsTime;
    private int _getDiamondsByAdsTime;
    private int _getPowerByAdsTime;
    /// <summary>
    /// Backs ChapingAdsTime; unlike the other fields it has no underscore prefix, but it behaves
    /// like them.
    /// </summary>
    private int chapingAdsTime;
    private int _getDragonByAdsTime;

    /// <summary>
    /// 玩家能量
    /// </summary>
    public int userPower
    {
        get
        {

            // The key is read before each return, so the field serves only as a fallback and as a
            // cache of the last value seen.
            if (PlayerPrefs.HasKey("userPower"))
            {
                _userPower = PlayerPrefs.GetInt("userPower");
            }
            return _userPower;
        }
        set
        {

            this._userPower = value;
            // Clamps from above only: setting 25 stores 18, setting 12 stores 12, and setting -3
            // stores -3.
            if (_userPower > userMaxPower)
            {
                _userPower = userMaxPower;
            }
            // The clamped value, not the requested one, is what reaches both PlayerPrefs and the
            // field.
            PlayerPrefs.SetInt("userPower", _userPower);
        }
    }

    /// <summary>
    /// 玩家最大能量
    /// </summary>
    public int userMaxPower
    {
        // A constant cap with no key and no field, so changing it means changing this getter.
        get { return 18; }
    }

    /// <summary>
    /// 获取金币/能量瓶的次数记录
    /// </summary>
    public int getCoinByAdsTime
    {
        get
        {

            // The key string is the stored identity; if it changes, earlier values stay under the
            // old key and the getter falls back to the field.
            if (PlayerPrefs.HasKey("getCoinByAdsTime"))
            {
                _getCoinByAdsTime = PlayerPrefs.GetInt("getCoinByAdsTime");
            }
            return _getCoinByAdsTime;
        }
        set
        {

            // Setting 0 stores the 0, after which the field's starting value no longer matters.
            this._getCoinByAdsTime = value;
            PlayerPrefs.SetInt("getCoinByAdsTime", _getCoinByAdsTime);
        }
    }

    /// <summary>
    /// 获取钻石的次数记录
    /// </summary>
    public int getDiamondsByAdsTime
    {
        get
        {

            if (PlayerPrefs.HasKey("getDiamondsByAdsTime"))
            {
                _getDiamondsByAdsTime = PlayerPrefs.GetInt("getDiamondsByAdsTime");
            }
            return _getDiamondsByAdsTime;
        }
        set
        {
            this._getDiamondsByAdsTime = value;
            PlayerPrefs.SetInt("getDiamondsByAdsTime", _getDiamondsByAdsTime);
        }
    }

    /// <summary>
    /// 获取体力的次数记录
    /// </summary>
    public int getPowerByAdsTime
    {
        get
        {

            if (PlayerPrefs.HasKey("getPowerByAdsTime"))
            {
                _getPowerByAdsTime = PlayerPrefs.GetInt("getPowerByAdsTime");
            }
            return _getPowerByAdsTime;
        }
        set
        {

            this._getPowerByAdsTime = value;
            PlayerPrefs.SetInt("getPowerByAdsTime", _getPowerByAdsTime);
        }
    }


    /// <summary>
    /// 插屏的播放次数
    /// </summary>
    public int ChapingAdsTime
    {
        get
        {
            if (PlayerPrefs.HasKey("ChapingAdsTime"))
            {
                chapingAdsTime = PlayerPrefs.GetInt("ChapingAdsTime");
            }
            return chapingAdsTime;
        }
        set
        {

            this.chapingAdsTime = value;
            PlayerPrefs.SetInt("ChapingAdsTime", chapingAdsTime);
        }
    }


    /// <summary>
    /// 获取火龙的广告次数
    /// </summary>
    public int getDragonByAdsTime
    {
        get
        {

            if (PlayerPrefs.HasKey("getDragonByAdsTime"))
            {
                _getDragonByAdsTime = PlayerPrefs.GetInt("getDragonByAdsTime");
            }
            return _getDragonByAdsTime;
        }
        set
        {
            this._getDragonByAdsTime = value;
            PlayerPrefs.SetInt("getDragonByAdsTime", _getDragonByAdsTime);
        }
    }

    [Header("用户钻石数量")]
    [SerializeField]
    private int _userDiamondsCount;
    /// <summary>
    /// Diamonds follow the coin pattern: no bounds are applied on set, and the key overrides the
    /// Inspector value on get.
    /// </summary>
    public int userDiamondsCount
    {
        get
        {

            if (PlayerPrefs.HasKey("userDiamondsCount"))
            {
                _userDiamondsCount = PlayerPrefs.GetInt("userDiamondsCount");
            }
            return _userDiamondsCount;
        }
        set
        {
            this._userDiamondsCount = value;
            PlayerPrefs.SetInt("userDiamondsCount", _userDiamondsCount);
        }
    }

    [Header("是否拥有变身技能")]
    [SerializeField]
    private bool _hasPowerSkill;
    public bool hasPowerSkill
    {
        get
        {

            if (PlayerPrefs.HasKey("hasPowerSkill"))
            {
                // A boolean reads true only for a stored 1; a stored 0, 2 or -1 all read false.
                _hasPowerSkill = PlayerPrefs.GetInt("hasPowerSkill") == 1;
            }
            return _hasPowerSkill;
        }
        set
        {

            this._hasPowerSkill = value;
            // true is written as 1 and false as 0, the pair the getter expects.
            PlayerPrefs.SetInt("hasPowerSkill", _hasPowerSkill == true ? 1 : 0);
        }
    }

    [Header("是否拥有火龙")]
    [SerializeField]
    private bool _hasFieryDragon;
    /// <summary>
    /// This flag is separate from the fieryDragon field: setting one does not touch the other, and
    /// each has its own storage.
    /// </summary>
    public bool hasFieryDragon
    {
        get
        {

            // Before the hasFieryDragon key exists, the Inspector value of _hasFieryDragon decides
            // the result.
            if (PlayerPrefs.HasKey("hasFieryDragon"))
            {
                _hasFieryDragon = PlayerPrefs.GetInt("hasFieryDragon") == 1;
            }
            return _hasFieryDragon;
        }
        set
        {

            this._hasFieryDragon = value;
            PlayerPrefs.SetInt("hasFieryDragon", _hasFieryDragon == true ? 1 : 0);
        }
    }

    [Header("是否可以使用火龙技能")]
    [SerializeField]
    private bool _hasDragonSkill;
    /// <summary>
    /// This flag uses a different key from dragonSkill, so the flag and the carried skill number
    /// are read and written independently.
    /// </summary>
    public bool hasDragonSkill
    {
        get
        {

            if (PlayerPrefs.HasKey("hasDragonSkill"))
            {
                _hasDragonSkill = PlayerPrefs.GetInt("hasDragonSkill") == 1;
            }
            return _hasDragonSkill;
        }
        set
        {

            this._hasDragonSkill = value;
            PlayerPrefs.SetInt("hasDragonSkill", _hasDragonSkill == true ? 1 : 0);
        }
    }

    [Header("是否能装备升级")]
    [SerializeField]
    private bool _hasArmor;
    public bool hasArmor
    {
        get
        {

            if (PlayerPrefs.HasKey("hasArmor"))
            {
                _hasArmor = PlayerPrefs.GetInt("hasArmor") == 1;
            }
            return _hasArmor;
        }
        set
        {

            this._hasArmor = value;
            PlayerPrefs.SetInt("hasArmor", _hasArmor == true ? 1 : 0);
        }
    }

    [Header("用户各种颜色晶石数量")]

    private int _redBlockCount = 0;
    /// <summary>
    /// Each colour has its own key, so setting one count never changes another; all of them read 0
    /// before their key exists.
    /// </summary>
    public int redBlockCount
    {
        get
        {

            if (PlayerPrefs.HasKey("redBlockCount"))
            {
                _redBlockCount = PlayerPrefs.GetInt("redBlockCount");
            }
            return _redBlockCount;
        }
        set
        {

            this._redBlockCount = value;
            PlayerPrefs.SetInt("redBlockCount", _redBlockCount);
        }
    }

    private int _blueBlockCount;
    public int blueBlockCount
    {
        get
        {

            if (PlayerPrefs.HasKey("blueBlockCount"))
            {
                _blueBlockCount = PlayerPrefs.GetInt("blueBlockCount");
            }
            return _blueBlockCount;
        }
        set
        {

            this._blueBlockCount = value;
            PlayerPrefs.SetInt("blueBlockCount", _blueBlockCount);
        }
    }

    private int _yellowBlockCount;
    public int yellowBlockCount
    {
        get
        {

            if (PlayerPrefs.HasKey("yellowBlockCount"))
            {
                _yellowBlockCount = PlayerPrefs.GetInt("yellowBlockCount");
            }
            return _yellowBlockCount;
        }
        set
        {

            this._yellowBlockCount = value;
            PlayerPrefs.SetInt("yellowBlockCount", _yellowBlockCount);
        }
    }

    private int _purpleBlockCount;
    public int purpleBlockCount
    {
        get
        {

            if (PlayerPrefs.HasKey("purpleBlockCount"))
            {
                _purpleBlockCount = PlayerPrefs.GetInt("purpleBlockCount");
            }
            return _purpleBlockCount;
        }
        set
        {

            this._purpleBlockCount = value;
            PlayerPrefs.SetInt("purpleBlockCount", _purpleBlockCount);
        }
    }

    private int _greenBlockCount;
    public int greenBlockCount
    {
        get
        {

            if (PlayerPrefs.HasKey("greenBlockCount"))
            {
                _greenBlockCount = PlayerPrefs.GetInt("greenBlockCount");
            }
            return _greenBlockCount;
        }
        set
        {

            this._greenBlockCount = value;
            PlayerPrefs.SetInt("greenBlockCount", _greenBlockCount);
        }
    }

    [Header("玩家的各个经验卡数量")]

    private int _greenExpCardNum = 0;
    /// <summary>
    /// The experience-card counts use the same read-on-get, write-on-set pattern; only the counts
    /// are stored, not the experience each card grants.
    /// </summary>
    public int greenExpCardNum
    {
        get
        {

            if (PlayerPrefs.HasKey("greenExpCardNum"))
            {
                _greenExpCardNum = PlayerPrefs.GetInt("greenExpCardNum");
            }
            return _greenExpCardNum;
        }
        set
        {

            this._greenExpCardNum = value;
            PlayerPrefs.SetInt("greenExpCardNum", _greenExpCardNum);
        }
    }
    private int _blueExpCardNum;
    public int blueExpCardNum
    {
        get
        {

            if (PlayerPrefs.HasKey("blueExpCardNum"))
            {
                _blueExpCardNum = PlayerPrefs.GetInt("blueExpCardNum");
            }
            return _blueExpCardNum;
        }
        set
        {

            this._blueExpCardNum = value;
            PlayerPrefs.SetInt("blueExpCardNum", _blueExpCardNum);
        }
    }

    private int _redExpCardNum;
    public int redExpCardNum
    {
        get
        {

            if (PlayerPrefs.HasKey("redExpCardNum"))
            {
                _redExpCardNum = PlayerPrefs.GetInt("redExpCardNum");
            }
            return _redExpCardNum;
        }
        set
        {

            this._redExpCardNum = value;
            PlayerPrefs.SetInt("redExpCardNum", _redExpCardNum);
        }
    }

    private int _purpleExpCardNum;
    public int purpleExpCardNum
    {
        get
        {

            if (PlayerPrefs.HasKey("purpleExpCardNum"))
            {
                _purpleExpCardNum = PlayerPrefs.GetInt("purpleExpCardNum");
            }
            return _purpleExpCardNum;
        }
        set
        {

            this._purpleExpCardNum = value;
            PlayerPrefs.SetInt("purpleExpCardNum", _purpleExpCardNum);
        }
    }

    private int _orangeExpCardNum;
    public int orangeExpCardNum
    {
        get
        {

            if (PlayerPrefs.HasKey("orangeExpCardNum"))
            {
                _orangeExpCardNum = PlayerPrefs.GetInt("orangeExpCardNum");
            }
            return _orangeExpCardNum;
        }
        set
        {

            this._orangeExpCardNum = value;
            PlayerPrefs.SetInt("orangeExpCardNum", _orangeExpCardNum);
        }
    }


    /// <summary>
    /// These grant amounts are serialized public fields with no PlayerPrefs key, so a change made
    /// at runtime lasts only as long as this object.
    /// </summary>
    [Header("各个经验卡增加的经验数")]
    public int greedCardAddExp = 100; // 绿色经验卡增加的经验数
    public int blueCardAddExp = 200;// 蓝色经验卡增加的经验数
    public int redCardAddExp = 400; // 红色经验卡增加的经验数
    public int purpleCardAddExp = 500; // 紫色经验卡增加的经验数

    public int orangeCardAddExp = 1000; // 橙色经验卡增加的经验数
    public int diamondsAddExp = 2500; // 钻石增加的经验数
}
