/*
 * Serializable quest record. Its progress count and reward-claimed flag are stored in PlayerPrefs
 * under keys built from missionID, so they survive restarts. Getters prefer a stored value when
 * the key exists and otherwise return the in-memory field; setters write through at once.
 * missionOver compares progress with totalTimes, and ResetMission zeroes both stored values.
 */
using UnityEngine;
[System.Serializable]
public class Mission
{
    //总次数
    public int totalTimes;

    //当前次数
    int _currentTimes;
    //描述
    public string missionLabel;

    /// <summary>
    /// 描述
    /// </summary>
    public string missionDetail;
    //任务唯一标识
    public int missionID;
    //任务完成获得的奖励数
    public int bonusCount;
    //是否领取任务
    bool _missionBonusGot;

    /// <summary>
    /// 当前次数,甚至到本地缓存，避免退出游戏后刷新
    /// </summary>
    public int currentTimes
    {
        get
        {
            // Keys are the ID followed by a suffix; ID 12 gives 12currentTimes. Missions sharing
            // an ID share progress.
            if (PlayerPrefs.HasKey(missionID + "currentTimes"))
            {
                _currentTimes = PlayerPrefs.GetInt(missionID + "currentTimes");
            }
            return _currentTimes;
        }
        set
        {
            _currentTimes = value;
            PlayerPrefs.SetInt(missionID + "currentTimes", _currentTimes);
        }
    }

    /// <summary>
    /// 任务是否完成
    /// </summary>
    public bool missionOver
    {
        get
        {
            // With totalTimes of 0 or less, a mission counts as complete from the start.
            return currentTimes >= totalTimes;
        }
    }

    /// <summary>
    /// 是否获得奖励
    /// </summary>
    public bool missionBonusGot
    {
        get
        {
            if (PlayerPrefs.HasKey(missionID + "missionBonusGot"))
            {
                // Stored as an int because PlayerPrefs has no bool; 1 means the reward was
                // claimed.
                _missionBonusGot = PlayerPrefs.GetInt(missionID + "missionBonusGot") == 1;
            }
            return _missionBonusGot;
        }
        set
        {
            _missionBonusGot = value;
            PlayerPrefs.SetInt(missionID + "missionBonusGot", _missionBonusGot ? 1 : 0);

        }
    }
    /// <summary>
    /// 重置任务记录
    /// </summary>
    public void ResetMission()
    {
        currentTimes = 0;
        missionBonusGot = false;
    }
 
}
