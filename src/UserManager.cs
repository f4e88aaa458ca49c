/*
 * Holds the player's UserData for the whole run, loaded from JSON files in persistentDataPath. A
 * single instance survives scene loads. Awake, or the Instance getter, runs Init, which fills the
 * hero and sprite tables from inspector arrays, loads the initial file until it has once been
 * read, reloads the config file on every start, resets daily counters and links tip events to
 * rewarded videos. A repeating timer adds stamina after every 30 minutes of counted running time.
 * Other public methods change currency, hero levels and experience in memory, or store dragon buff
 * choices in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.IO;
using Helper;
using System.Linq;

public class UserManager : MonoBehaviour
{

    /// <summary>
    /// LoadGame replaces this object whole with each file it reads.
    /// </summary>
    public UserData userData;

    [Header("英雄图片等信息")]
    [SerializeField]
    private HeroSprite[] heroSprites;
    [Header("英雄信息")]
    [SerializeField]
    private HeroAttri[] heroes;
    public Dictionary<string, HeroSprite> heroesSprite = new Dictionary<string, HeroSprite>();

    [Header("火龙技能图标")]
    public Sprite[] DragonSkillIcons;
    [Header("小火龙预制体")]
    public GameObject smallDragonPrefab;
    [Header("中火龙")]
    public GameObject middleDragonPrefab;
    [Header("大火龙")]
    public GameObject bigDragonPrefab;
    [Header("是否解锁全部关卡")]
    public bool unluckAllLevels;
    [Header("内部测试玩家？")]
    public bool isUnluckAllData;
    [Header("删除所有数据（打包时取消勾选）？")]
    public bool clearAllDataAtStart;


    private string gameConfigFileName = "GameDataConfig.json";

    private static UserManager instance;
    public static UserManager Instance
    {
        get
        {
            // When no scene object exists, AddComponent runs Awake at once, and Awake sets
            // instance. When an object is found, Init runs here.
            if (instance == null)
            {
                instance = FindObjectOfType<UserManager>();
                if (instance == null)
                {
                    new GameObject("Singleton of " + (typeof(UserManager))).AddComponent<UserManager>();
                }
                else
                {
                    instance.Init();
                }
            }
            return instance;
        }
    }

    void Init()
    {
        // Deleting every key also removes the initial-data marker, the daily date and the stamina
        // counters before anything reads them.
        if (clearAllDataAtStart)
            PlayerPrefs.DeleteAll();
        // Dictionary.Add throws on a repeated name, so every HeroAttri and HeroSprite name must be
        // unique. Clearing first lets Init run again without key clashes.
        userData.heroes.Clear();
        for (int i = 0; i < heroes.Length; i++)
        {
            userData.heroes.Add(heroes[i].name, heroes[i]);
        }
        heroesSprite.Clear();
        for (int i = 0; i < heroSprites.Length; i++)
        {
            heroesSprite.Add(heroSprites[i].name, heroSprites[i]);
        }
        // If a file already exists in persistentDataPath, userData is replaced right here.
        // Otherwise the copy coroutine loads it after Init has returned, so the unlock loop and
        // listeners below act on whatever UserData is present now.
        LoadInitialData();
        LoadIGameConfigData();

        if (unluckAllLevels)
        {
            for (int i = 0; i < userData.chapters.Length; i++)
            {
                for (int j = 0; j < userData.chapters[i].levels.Length; j++)
                {
                    userData.chapters[i].levels[j].isUnlucked = true;
                }
            }
        }
        InitReadAdsTime();

        for (int i = 0; i < userData.tips.Length; i++)
        {
            // Copying i gives each lambda its own index. Capturing i directly would make every
            // listener read the final loop value, which is past the end of tips.
            int index = i;
            EventCenter.AddListener(userData.tips[index].eventLabel, () =>
            {
                CytarenSdk.PlayVideo(() =>
                {

                    // The tip is looked up again when the video completes, so it reads userData as
                    // it is at that moment.
                    AdsManager.Instance.doAdsCallback(userData.tips[index].eventLabel);

                });
                print("监听" + userData.tips[index].eventLabel);
            });
        }

    }

    private void InitReadAdsTime()
    {
        System.DateTime d = System.DateTime.Now.ToLocalTime();
        // Month and day are not zero-padded. The string only needs to change from one day to the
        // next.
        string nowDayTime = d.Year + "-" + d.Month + "-" + d.Day;
        print(PlayerPrefs.GetString("NowDayTime") + "------" + nowDayTime);
        if (PlayerPrefs.GetString("NowDayTime") != nowDayTime)
        {
            PlayerPrefs.SetString("NowDayTime", nowDayTime);

            userData.getCoinByAdsTime = 0;
            userData.getDiamondsByAdsTime = 0;
            userData.getPowerByAdsTime = 0;
            userData.ChapingAdsTime = 0;
            print("重置每日任务");
            for (int i = 0; i < userData.missions.Length; i++)
            {
                userData.missions[i].ResetMission();
            }
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        instance = this;
        Init();
        // Runs at once and then every 10 seconds while this object is active.
        InvokeRepeating("CheckAutoAddPower", 0, 10);
    }

    private void CheckAutoAddPower()
    {

        // nowPowerTime is a counter stored in PlayerPrefs that grows by 10 per call, so stamina
        // only accrues while the game runs. The first call only seeds it to 10.
        if (PlayerPrefs.HasKey("nowPowerTime"))
        {
            int nowPowerTime = PlayerPrefs.GetInt("nowPowerTime");
            int LastAutoAddPowerTime = 0;
            if (PlayerPrefs.HasKey("LastAutoAddPowerTime"))
            {
                LastAutoAddPowerTime = PlayerPrefs.GetInt("LastAutoAddPowerTime");
            }
            // Example: counter 1800 and last 0 give +1 power, last becomes 1810 and the counter
            // 1810. The next point comes when the counter reaches 3610.
            if (nowPowerTime - LastAutoAddPowerTime >= 30 * 60)
            {
                PlayerPrefs.SetInt("LastAutoAddPowerTime", nowPowerTime + 10);
                print("给玩家增加一点体力");
                userData.userPower++;
            }
            PlayerPrefs.SetInt("nowPowerTime", nowPowerTime + 10);
        }
        else
        {
            PlayerPrefs.SetInt("nowPowerTime", 10);
        }
    }

    void SetGame(UserData userData)
    {
        this.userData = userData;
    }


    string filePath
    {
        // The trailing slash lets callers append a bare file name.
        get { return Application.persistentDataPath + "/"; }
    }

    string initialFileName
    {
        get
        {
            if (isUnluckAllData)
            {
                return "InitialUserData_unLuckAll.json";
            }
            return "InitialUserData.json";
        }
    }



    /// <summary>
    /// An existing copy loads synchronously. A missing one is copied first and loaded when the
    /// coroutine finishes.
    /// </summary>
    void CheckDB(string fileName)
    {
        //check if file exists in Application.persistentDataPath
        if (File.Exists(filePath+fileName))
        {
            LoadGame(fileName);
        }
        else
        {
            // if it doesn't ->
            // open StreamingAssets directory and load the db ->

            StartCoroutine(CopyDB(fileName));
        }
    }

    IEnumerator CopyDB(string fileName)
    {
        Debug.Log("开始下载数据库..." + fileName);
        // WWW is used because on Android StreamingAssets sits inside the APK, where File APIs
        // cannot read it.
        WWW www = new WWW(Application.streamingAssetsPath + "/" + fileName);

        yield return www;
        // On a read error the coroutine stops without writing a file or changing userData. For the
        // initial file the marker stays unset, so the next start tries again.
        if (!string.IsNullOrEmpty(www.error))
            yield break;

        File.WriteAllBytes(filePath + fileName, www.bytes);

        Debug.Log("数据库写入完成");

        LoadGame(fileName);

    }



    void LoadInitialData()
    {
        // The marker is set only after the initial file loads. After that, later starts read only
        // the config file.
        if (PlayerPrefs.HasKey("GameinitialDataLoaded"))
        {
            return;
        }
        CheckDB(initialFileName);
    }

    void LoadIGameConfigData()
    {
        CheckDB(gameConfigFileName);
    }

    void LoadGame(string fileName)
    {
        if (System.IO.File.Exists(filePath + fileName))
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(filePath + fileName);
            string gameData = sr.ReadToEnd();
            sr.Close();
            // The initial file and the config file are both parsed as UserData, and each replaces
            // userData in turn.
            UserData userData=JsonMapper.ToObject<UserData>(gameData);
            SetGame(userData);
            // This is compared with the current initialFileName, so the isUnluckAllData setting
            // decides which file sets the marker.
            if (fileName == initialFileName)
                PlayerPrefs.SetInt("GameinitialDataLoaded", 1);
            Debug.Log("读取"+ fileName + "成功");
        }
    }


    public  void GetFreeCoin()
    {
        userData.getCoinByAdsTime++;
        userData.userCoinCount += 5000;
    }

    public void GetCoinByTip()
    {
        userData.userCoinCount += 5000;
    }

    public void GetDiamondsByTip()
    {
        userData.userDiamondsCount += 200;
    }

    public void UpgradeHeros()
    {
        // Only unlocked heroes are raised, each by one level.
        for (int i = 0; i < userData.heroes.Count; i++)
        {
            if (userData.heroes.ElementAt(i).Value.isUnlucked)
            {
                userData.heroes.ElementAt(i).Value.heroLevel++;
            }
        }
    }

    public void UpgradeEquips()
    {
        for (int i = 0; i < userData.heroes.Count; i++)
        {
            if (userData.heroes.ElementAt(i).Value.isUnlucked)
            {
                userData.heroes.ElementAt(i).Value.armLevel++;
                userData.heroes.ElementAt(i).Value.armorLevel++;
                userData.heroes.ElementAt(i).Value.energyStoneLevel++;
            }
        }
    }

    public void GetPower() {

        userData.getPowerByAdsTime++;
        userData.userPower += 6;
    }

    public void GetFreeDiamonds() {

        userData.getDiamondsByAdsTime++;
        userData.userDiamondsCount += 100;
    }

    /// <summary>
    /// 给英雄增加经验
    /// </summary>
    /// <param name="heroName"></param>
    /// <param name="value"></param>
    public void AddExp(string heroName, int value)
    {
        if (userData.heroes.ContainsKey(heroName))
        {
            userData.heroes[heroName].currentExp += value;
        }
    }


    public void ChoiseDragonBuff(int index, int dragonLevel)
    {
        // The level picks the PlayerPrefs key: below 8 dragonAttackAddition, 8–11 drop, 12–19
        // defence, 20–23 crit, 24–27 effect, 28–35 trans, 36 and up limit. Example: level 15
        // stores index under dragonDefenceAddition.
        if (dragonLevel < 8)
        {
            SaveBuffChoise("dragonAttackAddition", index);
        }
        else if (dragonLevel < 12)
        {
            SaveBuffChoise("dragonDropProAddition", index);
        }
        else if (dragonLevel < 20)
        {
            SaveBuffChoise("dragonDefenceAddition", index);
        }
        else if (dragonLevel < 24)
        {
            SaveBuffChoise("dragonCritAddition", index);
        }
        else if (dragonLevel < 28)
        {
            SaveBuffChoise("dragonEffectAddition", index);
        }
        else if (dragonLevel < 36)
        {
            SaveBuffChoise("dragonTransAddition", index);
        }
        else
        {
            SaveBuffChoise("dragonLimitAddition", index);
        }
    }

    private void SaveBuffChoise(string key,int index)
    {
        PlayerPrefs.SetInt(key, index);
    }

    public string getCurrentUnluckedLevel()
    {
        // Walks levels in order and returns the last unlocked level before the first locked one,
        // as "chapter_id-level_id". Unlocked levels after that point are ignored. With no
        // chapters, or the first level locked, the result is "0-1". Example: 1-1 and 1-2 unlocked,
        // 1-3 locked gives "1-2".
        string s = "0-1";
        for (int i = 0; i <userData.chapters.Length; i++)
        {
            for (int j = 0; j <userData.chapters[i].levels.Length; j++)
            {
                if (userData.chapters[i].levels[j].isUnlucked)
                {
                    s = userData.chapters[i].levels[j].chapter_id + "-" + userData.chapters[i].levels[j].level_id;
                }
                else
                {

                    return s;
                }
            }
        }
        return s;
    }
}
