/*
 * Holds one level's data along with a set of per-level flags and a star count stored in
 * PlayerPrefs. Every property builds its key from chapter_id, a dash, level_id and the property's
 * own name, so two Level objects with the same IDs share stored values. Getters reload from
 * PlayerPrefs when the key exists and otherwise return the cached field; setters update the field
 * and write at once. Bool flags are stored as 1 or 0.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡数据
/// </summary>
[System.Serializable]
public class Level
{
    public string levelName;

    /// <summary>
    /// chapter_id and level_id must be set before any property is used, because they form every
    /// storage key.
    /// </summary>
    public int level_id;

    public int chapter_id;

    public int monsterLevel;

    public int recommendSword;

    public List<int> bonusNums;

    private bool _isUnlucked; //是否已经解锁

    /// <summary>
    /// 获得关卡是否解锁
    /// </summary>
    public bool isUnlucked
    {
        get
        {
            // Key example: chapter_id 1 and level_id 3 give "1-3isUnlucked". Without the key, the
            // field's default of false is returned unless a setter ran this session.
            if (PlayerPrefs.HasKey(chapter_id + "-" + level_id + "isUnlucked"))
            {
                // Any stored value other than 1 reads as false.
                _isUnlucked = PlayerPrefs.GetInt(chapter_id + "-" + level_id + "isUnlucked") == 1;
            }
            return _isUnlucked;
        }

        set
        {
            _isUnlucked = value;
            // SetInt alone does not write to disk; that happens on PlayerPrefs.Save or on a normal
            // application quit.
            PlayerPrefs.SetInt(chapter_id + "-" + level_id + "isUnlucked", _isUnlucked ? 1 : 0);
        }
    }

    private bool _canReadAdsUnluck; //是否可以显示广告解锁（没用）

    /// <summary>
    /// 是否可以显示广告解锁
    /// </summary>
    public bool canReadAdsUnluck
    {
        get
        {
            if (PlayerPrefs.HasKey(chapter_id + "-" + level_id + "canReadAdsUnluck"))
            {
                _canReadAdsUnluck = PlayerPrefs.GetInt(chapter_id + "-" + level_id + "canReadAdsUnluck") == 1;
            }
            return _canReadAdsUnluck;
        }

        set
        {
            _canReadAdsUnluck = value;
            PlayerPrefs.SetInt(chapter_id + "-" + level_id + "canReadAdsUnluck", _canReadAdsUnluck ? 1 : 0);
        }
    }


    private int _getStarCount;  //关卡获得的星数(没用)

    /// <summary>
    /// 获得关卡获得的星数
    /// </summary>
    public int getStarCount
    {
        get
        {
            if (PlayerPrefs.HasKey(chapter_id + "-" + level_id + "getStarCount"))
            {
                // The stored int is returned as is, with no range check; without a key the result
                // is 0 unless it was set earlier.
                _getStarCount = PlayerPrefs.GetInt(chapter_id + "-" + level_id + "getStarCount");
            }
            return _getStarCount;
        }

        set
        {
            _getStarCount = value;
            PlayerPrefs.SetInt(chapter_id + "-" + level_id + "getStarCount", _getStarCount);
        }
    }

    private bool _guideComplete; // 关卡开始前的动画是否已经播放完毕

    /// <summary>
    /// 关卡开始前的动画是否已经播放完毕
    /// </summary>
    public bool guideComplete
    {
        get
        {
            if (PlayerPrefs.HasKey(chapter_id + "-" + level_id + "guideComplete"))
            {
                // LevelGuide1 and LevelGuide10 read this flag in Awake to skip their scripted
                // sequences, and they set it once their sequence is reached.
                _guideComplete = PlayerPrefs.GetInt(chapter_id + "-" + level_id + "guideComplete") == 1;
            }
            return _guideComplete;
        }

        set
        {
            _guideComplete = value;
            PlayerPrefs.SetInt(chapter_id + "-" + level_id + "guideComplete", _guideComplete ? 1 : 0);
        }
    }

    private bool _jmComplete;   //关卡动画是否播放完

    /// <summary>
    /// 获得关卡动画是否播放完毕
    /// </summary>
    public bool jmComplete
    {
        get
        {
            if (PlayerPrefs.HasKey(chapter_id + "-" + level_id + "jmComplete"))
            {
                _jmComplete = PlayerPrefs.GetInt(chapter_id + "-" + level_id + "jmComplete") == 1;
            }
            return _jmComplete;
        }

        set
        {
            _jmComplete = value;
            PlayerPrefs.SetInt(chapter_id + "-" + level_id + "jmComplete", _jmComplete ? 1 : 0);
        }
    }

    private bool _startComplete; // 关卡开始前的动画是否已经播放完毕
    /// <summary>
    /// 关卡开始前的动画是否已经播放完毕
    /// </summary>
    public bool startComplete
    {
        get
        {
            if (PlayerPrefs.HasKey(chapter_id + "-" + level_id + "startComplete"))
            {
                _startComplete = PlayerPrefs.GetInt(chapter_id + "-" + level_id + "startComplete") == 1;
            }
            return _startComplete;
        }

        set
        {
            _startComplete = value;
            PlayerPrefs.SetInt(chapter_id + "-" + level_id + "startComplete", _startComplete ? 1 : 0);
        }
    }

    private bool _endComplete;  // 关卡开始后的动画是否已经播放完毕
    /// <summary>
    /// 关卡开始后的动画是否已经播放完毕
    /// </summary>
    public bool endComplete
    {
        get
        {
            if (PlayerPrefs.HasKey(chapter_id + "-" + level_id + "endComplete"))
            {
                _endComplete = PlayerPrefs.GetInt(chapter_id + "-" + level_id + "endComplete") == 1;
            }
            return _endComplete;
        }

        set
        {
            _endComplete = value;
            PlayerPrefs.SetInt(chapter_id + "-" + level_id + "endComplete", _endComplete ? 1 : 0);
        }
    }
}
