/*
 * Runs one level of play as a persistent singleton. GameStart fades in, then timed Invokes call
 * GameInit (party names, hero instances, enemy HP, drop odds) and the opening dialogue, which
 * broadcasts stage events through EventCenter. During play it keeps only mainHero active among
 * HeroCombat objects, turns combos into MP and energy, and collects drops into bonus. A hero's
 * death goes through ChangeHero, which either hands control to another slot through GamingPanel or
 * ends the level with GameFail. A win unlocks the next level, counts down, saves stars and
 * experience, then shows the end dialogue and win panel; gameComplete keeps a level from ending
 * twice or restarting while it runs.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Helper;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏管理器
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Party slots filled by InitHeroName; an empty string marks an unused slot, which InitHeros
    /// skips and CalculateBonus uses to choose the experience split.
    /// </summary>
    public string firstHeroName;
    public string secondHeroName;
    public string thirdHeroName;

    /// <summary>
    /// 掉落道具集合
    /// </summary>
    public Dictionary<DropGoodsType, BonusItem> bonus = new Dictionary<DropGoodsType, BonusItem>();

    /// <summary>
    /// 当前场景英雄集合
    /// </summary>
    public Dictionary<string, Transform> heros = new Dictionary<string, Transform>();

    /// <summary>
    /// Used directly as the index into userData.chapters, while choicedLevelIndex starts at 1 and
    /// is reduced by one to index levels.
    /// </summary>
    [Header("当前章节id")]
    public int choicedChapterIndex;

    [Header("当前关卡id")]
    public int choicedLevelIndex = 1;

    /// <summary>
    /// Set to the number of created heroes in InitHeros and read by ChangeHero to pick the next
    /// slot; this class never decrements it.
    /// </summary>
    [Header("当前存活的英雄个数")]
    public int aliveHeroCount;

    //当前英雄重生的次数
    private int rebornCount;

    //当前选中的英雄
    public string choicedHeroName { get; set; }

    //连击的计数
    public int comboCount { get; private set; }

    [Header("mainhero")]
    [SerializeField]
    private GameObject _mainHero;

    [Header("出生特效")]
    public GameObject spawnEffect;

    [Header("显示奖励item预制体")]
    public GameObject itemPrefab;

    [Header("获得奖励的提示预制体")]
    public GameObject GetGoodsTip;

    [Header("掉血提示")]
    public GameObject hpTip;

    [Header("切换英雄的cd")]
    public float changeCD = 10f;

    /// <summary>
    /// 获得星星的个数
    /// </summary>
    private int getStarCount;

    /// <summary>
    /// 获得经验的个数
    /// </summary>
    private int getExp;

    /// <summary>
    /// Starts true so the first GameStart call can run; cleared while a level is in progress and
    /// set again by GameComplete.
    /// </summary>
    [SerializeField]
    public bool gameComplete = true;

    /// <summary>
    /// 英雄死亡的位置
    /// </summary>
    private Vector3 deathPos;

    /// <summary>
    /// Falls back to the first HeroControl found in the scene when the stored reference is null or
    /// destroyed (Unity's == treats destroyed objects as null), and caches it until it is replaced.
    /// </summary>
    public GameObject mainHero
    {
        get
        {
            if (_mainHero == null && FindObjectOfType<HeroControl>())
            {
                _mainHero = FindObjectOfType<HeroControl>().gameObject;
            }

            return _mainHero;
        }
        set
        {
            _mainHero = value;
        }
    }

    public delegate void OnLevelEvent();

    //关卡完成的事件
    public static event OnLevelEvent onLevelComplete;

    private void Awake()
    {

        // Keeps the manager across scene loads, so party names, chapter and level indexes and
        // bonus survive the switch into and out of a level.
        DontDestroyOnLoad(gameObject);

        //进入游戏后手机保持常亮
        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
    }

    void Update()
    {
        // Runs every frame, so any HeroCombat other than mainHero is hidden as soon as it appears,
        // including the party members InitHeros instantiates.
        CheckHeros();

        //For Test
        if (Input.GetKeyDown(KeyCode.N)) GameWin();
    }

    /// <summary>
    /// 检测场景中的英雄,保证标签为mainHero的激活，其余隐藏
    /// </summary>
    private void CheckHeros() 
    {
        HeroCombat[] heroCombats = FindObjectsOfType<HeroCombat>();

        for (int i = 0; i < heroCombats.Length; i++)
        {
            if (heroCombats[i].gameObject != mainHero)
            {
                heroCombats[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 显示出生特效，并击退周围的敌人
    /// </summary>
    public void ShowSpawnEffect()
    {
        if (!mainHero) return;

        // The effect is parented to the hero so it follows it, and is removed after three seconds;
        // the knockback on nearby enemies runs in the same call.
        var effect = Instantiate(spawnEffect);
        effect.transform.position = mainHero.transform.position;
        effect.transform.SetParent(mainHero.transform);
        Destroy(effect, 3f);

        ChangeHeroAttack();
    }

    #region Hero & GameLogic
    /// <summary>
    /// 初始化游戏
    /// </summary>
    public void GameStart()
    {
        // Ignored while a level is still running.
        if (!gameComplete) return;

        bonus.Clear();
        rebornCount = 0;
        getExp = 0;
        gameComplete = false;

        if (UIFader.Instance) UIFader.Instance.DoFadeIn(1f, 0f);

        // GameInit is delayed 0.9 s and the opening dialogue 1.5 s, so the dialogue starts after
        // heroes, enemy HP and drop odds are set up.
        Invoke("GameInit", 0.9f);

        Invoke("ShowStartDialogue", 1.5f);

        // Music name is built from the chapter: chapter 2 gives "Chapter2Music".
        GlobalAudioPlayer.PlayMusic("Chapter" + choicedChapterIndex + "Music");
    }

    /// <summary>
    /// 英雄重生
    /// </summary>
    public void HeroReborn()
    {
        // Rebuilds the whole party at full HP and MP rather than reviving the dead hero, then
        // moves the lead to deathPos stored by ChangeHero; each reborn lowers the stars in
        // CalculateBonus. Enemies and drop odds are left as they were.
        gameComplete = false;
        rebornCount += 1;
        if (UIFader.Instance) UIFader.Instance.DoFadeIn(1f, 0f);
        InitHeroName();
        InitHeros();
        //重生位置
        mainHero.transform.position = new Vector3(deathPos.x, deathPos.y, 0f);
        var enemyList = GameObject.FindGameObjectsWithTag("Enemy");

        // If no object tagged Enemy is left, the level is won at once.
        if (enemyList.Length == 0)
        {
            GameWin();
        }
    }

    /// <summary>
    /// 游戏初始化
    /// </summary>
    private void GameInit()
    {
        print("游戏初始化");
        InitHeroName();
        InitHeros();
        InitEnemys();
        InitGameDrop();
    } 

    /// <summary>
    /// 初始化每波敌人的血量
    /// </summary>
    private void InitEnemys()
    {
        // Flattens the enemy lists of all waves so each enemy gets its HP set once.
        List<GameObject> enemys = new List<GameObject>();
        for (int i = 0; i < EnemyWaveSystem.Instance.EnemyWaves.Length; i++)
        {
            for (int j = 0; j < EnemyWaveSystem.Instance.EnemyWaves[i].EnemyList.Count; j++)
            {
                enemys.Add(EnemyWaveSystem.Instance.EnemyWaves[i].EnemyList[j]);
            }
        }

        // Difficulty index grows by five per chapter: chapter 2, level 3 gives 2 * 5 + 3 = 13.
        var index = choicedChapterIndex * 5 + choicedLevelIndex;

        for (int i = 0; i < enemys.Count; i++)
        {
            // True only when the chapter is not 9 and the level is not 6, so all of chapter 9 and
            // level 6 of any chapter keep their HP as authored.
            if (choicedChapterIndex != 9 && choicedLevelIndex != 6)
            {
                enemys[i].GetComponent<EnemyControl>().InitEnemyHp(index);
            }
        }
    }

    /// <summary>
    /// 添加炎魔道具加成
    /// </summary>
    private void InitGameDrop()
    {
        //道具
        var itemPower = UserManager.Instance.userData.fieryDragon.dragonAddGoodsDropPro;

        //buff
        var buffPower = UserManager.Instance.userData.fieryDragon.dragonAddBuffsDropPro;

        // Bonuses are added to the current probabilities, and only GameDrop objects present in the
        // scene at this moment receive them.
        var gameDrops = FindObjectsOfType<GameDrop>();
        for (int i = 0; i < gameDrops.Length; i++)
        {
            gameDrops[i].expCardProbability += itemPower;
            gameDrops[i].sparProbability += itemPower;
            gameDrops[i].buffGoodsProbability += buffPower;
        }
    }

    /// <summary>
    /// 初始化英雄
    /// </summary>
    private void InitHeros()
    {
        // Heroes are added in slot order, and GetIndexByName finds slot positions by enumerating
        // this dictionary; two slots with the same name would make Add throw.
        heros = new Dictionary<string, Transform>();

        if (!string.IsNullOrEmpty(firstHeroName))
        {
            heros.Add(firstHeroName, InstantiateHeroByName(firstHeroName).transform);
        }

        if (!string.IsNullOrEmpty(secondHeroName))
        {
            heros.Add(secondHeroName, InstantiateHeroByName(secondHeroName).transform);
        }

        if (!string.IsNullOrEmpty(thirdHeroName))
        {
            heros.Add(thirdHeroName, InstantiateHeroByName(thirdHeroName).transform);
        }

        aliveHeroCount = heros.Count;

        //重置UI
        UIManager.Instance.PushPanel(UIPanelType.GamingPanel);
        GamingPanel.instance.ResetHerosSlider();

        // Only the first slot becomes the controlled hero; the others stay in the scene but
        // CheckHeros deactivates them each frame.
        mainHero = heros[firstHeroName].gameObject;

        mainHero.SetActive(true);
         
        // The spawn point is optional; z is forced to 0.
        if (GameObject.Find("heroSpawnPoint") != null)
        {
            var heroSpawnPoint = GameObject.Find("heroSpawnPoint").transform;
            mainHero.transform.position = new Vector3(heroSpawnPoint.position.x,heroSpawnPoint.position.y, 0f);
        }

        ShowSpawnEffect();
    }

    private GameObject InstantiateHeroByName(string name)
    {
        // Returns null for a name with no entry in heroesSprite; otherwise the clone is renamed to
        // the hero name and tagged mainHero before its stats are applied.
        if (!UserManager.Instance.heroesSprite.ContainsKey(name))
        {
            return null;
        }

        GameObject hero = Instantiate(UserManager.Instance.heroesSprite[name].heroPrefab);
        hero.name = name;
        hero.tag = "mainHero";//设为mainHero

        //设置英雄的血量和消耗
        UpdateHeroStatus(hero, name);

        return hero;
    }

    /// <summary>
    /// 对英雄周围的敌人造成伤害并击飞
    /// </summary>
    public void ChangeHeroAttack()
    {
        var pos = mainHero.transform.position;

        // Hits each collider on the Enemy layer within radius 2 of the hero for 10 to 19 damage
        // (the int Range excludes its upper bound) and knocks it away: an enemy left of the hero
        // gets direction -1, one to the right or level with it gets +1.
        Collider2D[] cols = Physics2D.OverlapCircleAll(pos, 2f, 1 << LayerMask.NameToLayer("Enemy"));

        for (int i = 0; i < cols.Length; i++)
        {

            if (cols[i].GetComponent<EnemyControl>())
            {
                cols[i].GetComponent<EnemyControl>().EnemyHurt(UnityEngine.Random.Range(10, 20), false, 1f, null);

                //设置怪物的击飞
                cols[i].GetComponent<EnemyControl>().BeFly(4f, 3f, 2f, mainHero.transform.position.x > cols[i].transform.position.x ? -1 : 1);
            }
        }
    }

    /// <summary>
    /// 初始化英雄名称配置队伍
    /// </summary>
    private void InitHeroName()
    {
        // The second and third slots are cleared first so a smaller party never keeps names from
        // an earlier run.
        secondHeroName = string.Empty;
        thirdHeroName = string.Empty;

        // Without a MainPanel instance, a fixed default hero fills the first slot alone.
        if (!MainPanel.instance)
        {
            firstHeroName = "ultraman";
            return;
        }
        else
        {
            int heroCount = MainPanel.instance.roleChoicedBtns.Count;

            firstHeroName = MainPanel.instance.roleChoicedBtns[0].name;

            // Counts other than 2 or 3 fill only the first slot; an empty button list makes the
            // [0] access above throw.
            switch (heroCount)
            {
                case 2:
                    secondHeroName = MainPanel.instance.roleChoicedBtns[1].name;
                    break;
                case 3:
                    secondHeroName = MainPanel.instance.roleChoicedBtns[1].name;
                    thirdHeroName = MainPanel.instance.roleChoicedBtns[2].name;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 更新英雄属性
    /// </summary>
    private void UpdateHeroStatus(GameObject hero, string name)
    {
        var healthSystem = hero.GetComponent<HealthSystem>();

        //血量增加
        var fireAddHeroHp = UserManager.Instance.userData.fieryDragon.dragonAddHeroHpLimit;

        //魔法增加
        var fireAddHeroMp = UserManager.Instance.userData.fieryDragon.dragonAddHeroMpLimit;

        // Max HP is base HP scaled by the dragon bonus, truncated, plus the flat energy-stone HP:
        // base 200, bonus 0.25, stone 30 gives (int)(200 * 1.25) + 30 = 280.
        healthSystem.MaxHp = (int)(UserManager.Instance.userData.heroes[name].Hp * (1f + fireAddHeroHp)) + UserManager.Instance.userData.heroes[name].energyStoneHp;

        healthSystem.CurrentHp = healthSystem.MaxHp;

        healthSystem.MaxMp = UserManager.Instance.userData.heroes[name].Mp * (1f + fireAddHeroMp);

        healthSystem.CurrentMp = healthSystem.MaxMp;

        // Each energy grid holds 50 energy, so three grids give MaxEnergy 150; every spawn starts
        // at full HP and MP and zero energy.
        healthSystem.MaxEnergy = UserManager.Instance.userData.heroes[name].energyGridNum * 50;

        healthSystem.CurrentEnergy = 0;

    }

    #endregion


    #region Dialogue

    /// <summary>
    /// 展示觉醒剧情,结束后广播引导和震屏事件
    /// </summary>
    public void ShowAwakeDialogue()
    {
        if (CheckIndex())
            return;

        // Dialogue files are named chapter_level plus a suffix, so chapter 1 level 2 gives
        // "1_2.jm"; the callback marks it seen and then broadcasts four events in a fixed order.
        Dialogues.instance.ShowDialogue(choicedChapterIndex + "_" + choicedLevelIndex + ".jm", () =>
        {
            UserManager.Instance.userData.chapters[choicedChapterIndex].levels[choicedLevelIndex - 1].jmComplete = true;

            EventCenter.Broadcast(EventsType.StartGuide1);

            EventCenter.Broadcast(EventsType.DoShakeScreen);

            EventCenter.Broadcast(EventsType.ShowPrologueOver);

            EventCenter.Broadcast(EventsType.StartGuide2);

            return;
        });
    }

    private void ShowStartDialogue()
    {
        if (CheckIndex())
            return;

        // These events go out before the dialogue, and StartDialogueOver's events after it,
        // whether the dialogue plays now or was already seen.
        EventCenter.Broadcast(EventsType.ShowBossAni);
        EventCenter.Broadcast(EventsType.ShowOtherHeros);

        if (UserManager.Instance.userData.chapters[choicedChapterIndex].levels[choicedLevelIndex - 1].startComplete == false)
        {

            Dialogues.instance.ShowDialogue(choicedChapterIndex + "_" + choicedLevelIndex + ".st", () =>
            {
                UserManager.Instance.userData.chapters[choicedChapterIndex].levels[choicedLevelIndex - 1].startComplete = true;
                StartDialogueOver();
                return;
            });
        }
        else
        {
            StartDialogueOver();
        }
    }

    /// <summary>
    /// 开场剧情结束（或已看过），广播各关卡开场后的剧情事件
    /// </summary>
    private void StartDialogueOver()
    {
        EventCenter.Broadcast(EventsType.ShowEnemys);
        EventCenter.Broadcast(EventsType.TakeOnBossAi);
        EventCenter.Broadcast(EventsType.HideOtherHeros);
        EventCenter.Broadcast(EventsType.ResumeCamera);
    }

    /// <summary>
    /// True when the chapter or level index is beyond the saved data; || skips the level test,
    /// which itself indexes chapters, when the chapter is already out of range.
    /// </summary>
    private bool CheckIndex() { return (choicedChapterIndex >= UserManager.Instance.userData.chapters.Length || choicedLevelIndex - 1 >= UserManager.Instance.userData.chapters[choicedChapterIndex].levels.Length); }

    private void ShowEndDialogue()
    {
        if (CheckIndex())
            return;

        // The end dialogue plays only the first time; both paths finish by opening the win panel.
        if (UserManager.Instance.userData.chapters[choicedChapterIndex].levels[choicedLevelIndex - 1].endComplete == false)
        {
            Dialogues.instance.ShowDialogue(choicedChapterIndex + "_" + choicedLevelIndex + ".end", () =>
            {
                UserManager.Instance.userData.chapters[choicedChapterIndex].levels[choicedLevelIndex - 1].endComplete = true;
                StartCoroutine(DelayToOpenWinPanel());
            });
        }
        else
        {
            StartCoroutine(DelayToOpenWinPanel());
        }
    }
    #endregion

    #region GameDrop
    /// <summary>
    /// 获得奖励
    /// </summary>
    public void GetBonus(GameDropGoods item)
    {
        // Non-buff items show a floating tip above the hero: coins show "x" and the amount, other
        // items their own sprite and "+ 1"; the tip rises after 0.3 s and is destroyed about one
        // second after pickup.
        if (!item.isBuffGoods)
        {
            var tip = Instantiate(GetGoodsTip);
            tip.transform.SetParent(mainHero.transform);
            tip.transform.localPosition = new Vector3(0f, 4f, 0f);
            tip.GetComponentInChildren<TextMesh>().text = item.isAddCoinGoods ? "x" + item.data : "  + 1";

            if (!item.isAddCoinGoods)
            {
                //设置奖励UI
                tip.GetComponentInChildren<SpriteRenderer>().sprite = item.GetComponent<SpriteRenderer>() != null ? item.GetComponent<SpriteRenderer>().sprite : item.GetComponentInChildren<SpriteRenderer>().sprite;
            }


            tip.transform.DOLocalMoveY(5f, .7f).SetDelay(.3f).OnComplete(() => Destroy(tip));
        }

        //添加金币
        if (item.isAddCoinGoods)
        {
            // Coin pickups are stored under Cash, overwriting the item's type, so they sum into
            // one entry: pickups of 5 and 10 give itemNum 15.
            item.type = DropGoodsType.Cash;

            if (bonus.ContainsKey(item.type))
            {
                bonus[item.type].itemNum += (int)item.data;
            }
            else
            {
                // The Cash icon comes from the tip prefab's sprite, not from the item.
                var icon = GetGoodsTip.GetComponentInChildren<SpriteRenderer>().sprite;
                bonus.Add(item.type, new BonusItem(icon, (int)item.data));
            }
            return;
        }

        if (bonus.ContainsKey(item.type))
        {
            bonus[item.type].itemNum += 1;
        }
        else
        {
            // A buff item only increments an existing entry of its type; it never creates one.
            if (!item.isBuffGoods)
            {
                var icon = item.GetComponent<SpriteRenderer>() != null ? item.GetComponent<SpriteRenderer>().sprite : item.GetComponentInChildren<SpriteRenderer>().sprite;
                bonus.Add(item.type, new BonusItem(icon, 1));
            }
        }
    }

    #endregion


    #region Change Hero

    /// <summary>
    /// 英雄被攻击死亡后，根据当前存活的英雄，为场景中切换英雄
    /// </summary>
    public void ChangeHero()
    {
        // With three alive, control goes to the second slot; with two, to the third slot if the
        // party had three, otherwise to the second; with one, the death position is saved for
        // HeroReborn, the hero is destroyed and the level fails.
        switch (aliveHeroCount)
        {
            case 3:
                GamingPanel.instance.ChangeHero(GetIndexByName(secondHeroName), true);
                break;
            case 2:
                if (heros.Count == 3)
                {
                    GamingPanel.instance.ChangeHero(GetIndexByName(thirdHeroName), true);
                }
                else
                {
                    GamingPanel.instance.ChangeHero(GetIndexByName(secondHeroName), true);
                }
                break;
            case 1:
                deathPos = mainHero.transform.position;
                Destroy(mainHero);
                GameFail();
                CytarenSdk.PlayFullVideoTime();
                Debug.Log("##############全屏视频###############");
                break;
            default:
                break;
        }
    }

    private int GetIndexByName(string heroName)
    {
        // Returns the enumeration position of heroName in heros, used as the slot index for
        // GamingPanel.ChangeHero; an unknown name returns 0, the first slot.
        for (int i = 0; i < heros.Count; i++)
        {
            if (heros.ElementAt(i).Key == heroName)
            {
                return i;
            }
        }

        return 0;
    }

    #endregion

    #region GameComplete

    /// <summary>
    /// 游戏失败
    /// </summary>
    public void GameFail()
    {
        if (gameComplete) return;

        GameComplete();

        UIManager.Instance.PushPanel(UIPanelType.GameFailPanel);

    }

    /// <summary>
    /// 游戏完成
    /// </summary>
    public void GameComplete()
    {
        //关卡完成 执行的事件
        if (onLevelComplete != null)
        {
            // Level-complete listeners run before the heroes are destroyed.
            onLevelComplete();
        }

        gameComplete = true;

        if (mainHero)
        {
            Destroy(mainHero);
        }

        // Heroes already destroyed compare equal to null and are skipped; the dictionary is
        // emptied afterwards.
        foreach (var item in heros.Values)
        {
            if (item == null)
            {
                continue;
            }
            else
            {
                Destroy(item.gameObject);
            }
        }

        heros.Clear();
    }

    /// <summary>
    /// 计算获得奖励
    /// </summary>
    private void CalculateBonus()
    {
        // Stars depend only on rebirths: none gives 3, one or two give 2, three or more give 1;
        // the counter is reset afterwards.
        if (rebornCount == 0)
        {
            getStarCount = 3;
        }
        else if (rebornCount <= 2)
        {
            getStarCount = 2;
        }
        else
        {
            getStarCount = 1;
        }
        rebornCount = 0;

        //记录此关卡获得的星星
        UserManager.Instance.userData.chapters[choicedChapterIndex].levels[choicedLevelIndex - 1].getStarCount = getStarCount;

        //添加经验
        if (secondHeroName == string.Empty)
        {
            UserManager.Instance.AddExp(firstHeroName, getExp);
        }
        else if (thirdHeroName == string.Empty)
        {
            UserManager.Instance.AddExp(firstHeroName, (int)(getExp * 0.9f));
            UserManager.Instance.AddExp(secondHeroName, (int)(getExp * 0.9f));

        }
        else
        {
            UserManager.Instance.AddExp(firstHeroName, (int)(getExp * 0.8f));
            UserManager.Instance.AddExp(secondHeroName, (int)(getExp * 0.8f));
            UserManager.Instance.AddExp(thirdHeroName, (int)(getExp * 0.8f));
        }
    }


    public void GameWin()
    {
        //关卡解锁
        if (choicedLevelIndex < UserManager.Instance.userData.chapters[choicedChapterIndex].levels.Length)
        {
            UserManager.Instance.userData.chapters[choicedChapterIndex].levels[choicedLevelIndex].isUnlucked = true;
        }
        else
        {
            if (choicedChapterIndex + 1 < UserManager.Instance.userData.chapters.Length)//判断是否还有章节
            {
                UserManager.Instance.userData.chapters[choicedChapterIndex + 1].levels[0].isUnlucked = true;
            }
        }


        StartCoroutine(DelayToWin());
    }

    /// <summary>
    /// 闯关成功，敌人全部死亡，倒计时退出关卡
    /// </summary>
    private IEnumerator DelayToWin()
    {

        yield return new WaitForSeconds(2);

        GamingPanel.instance.ShowGameComplete();
        GamingPanel.instance.levelCountDown.gameObject.SetActive(true);

        // After a two-second pause the label counts 4, 3, 2, 1, 0 at one-second steps, so
        // GameSuccess runs about seven seconds after GameWin.
        float delay = 5;
        while (delay > 0)
        {
            yield return new WaitForSeconds(1);
            delay -= 1;
            GamingPanel.instance.levelCountDown.text = Mathf.CeilToInt(delay).ToString();

        }

        GamingPanel.instance.levelCountDown.gameObject.SetActive(false);

        GameSuccess();
    }

    private void GameSuccess()
    {
        // Skipped when the level already ended, for example by GameFail during the countdown.
        if (gameComplete) return;

        // GameComplete runs first so heroes are removed and listeners notified before stars and
        // experience are saved.
        GameComplete();
        CalculateBonus();

        // When a PlayMovie4 listener is registered, that broadcast replaces the end dialogue and
        // win panel.
        if (EventCenter.HasEventsType(EventsType.PlayMovie4))
        {
            EventCenter.Broadcast(EventsType.PlayMovie4);
            return;
        }

        ShowEndDialogue();
    }

    /// <summary>
    /// 延时打开胜利界面并播放广告
    /// </summary>
    private IEnumerator DelayToOpenWinPanel()
    {
        yield return new WaitForSeconds(0.2f);
        Destroy(mainHero);
        UIManager.Instance.PushPanel(UIPanelType.GameWinPanel);

        //播放通关广告
        if (CytarenSdk.Instance.CurrentSdkType == AdSdkType.ERSANSAN)
        {
            CytarenSdk.PlayFullVideoTime();
        }
        else
        {
            CytarenSdk.Instance.ShowInterstitial();
        }
    }
    #endregion 

    #region UI Manager

    /// <summary>
    /// 开始华丽的连招技
    /// </summary>
    public void StartCombo()
    {
        // Each hit within 3 s of the previous one raises comboCount; MP gain grows by 0.05 per
        // step, so the fifth hit adds 1.25 MP.
        comboCount++;

        if (mainHero != null)
        {
            mainHero.GetComponent<HealthSystem>().AddMp(1 + 0.05f * comboCount);

            // Energy uses the first slot's energyAcSpeed even when another hero is in control,
            // scaled by the dragon bonus; none is added while HeroControl.isChangeState is set.
            float targetEnergy = (float)UserManager.Instance.userData.heroes[firstHeroName].energyAcSpeed;
            float addEnergyPower = UserManager.Instance.userData.fieryDragon.dragonAddEnergyRecovery;

            targetEnergy *= (1f + addEnergyPower);

            if (!mainHero.GetComponent<HeroControl>().isChangeState)
            {
                mainHero.GetComponent<HealthSystem>().AddEnergy(targetEnergy + 0.1f * comboCount);
            }
        }

        GamingPanel.instance.ShowCombo();

        //If 没打中3s就切换到普通效果
        CancelInvoke("StopCombo");
        Invoke("StopCombo", 3f);
    }

    private void StopCombo()
    {
        comboCount = 0;
        if (GamingPanel.instance != null)
        {
            GamingPanel.instance.HideCombo();
        }
    }

    /// <summary>
    /// 增加本关获得的经验
    /// </summary>
    public void GetExp(int value)
    {
        getExp += value;
    }

    /// <summary>
    /// 更新英雄的血条魔条，能量条
    /// </summary>
    public void UpdateHeroSlider(Slider hp, Slider mp, Slider[] energys = null)
    {
        // Fill is CurrentHp / MaxHp as a 0 to 1 fraction; sliders are reset to 0 and tweened up
        // over one second, so each call replays the fill.
        var hpFillAmount = 1f / mainHero.GetComponent<HealthSystem>().MaxHp * mainHero.GetComponent<HealthSystem>().CurrentHp;

        hp.value = 0;
        hp.DOValue(hpFillAmount, 1, false);

        var mpFillAmount = 1f / mainHero.GetComponent<HealthSystem>().MaxMp * mainHero.GetComponent<HealthSystem>().CurrentMp;

        mp.value = 0;
        mp.DOValue(mpFillAmount, 1, false);

        if (energys == null)
        {
            return;
        }

        for (int i = 0; i < energys.Length; i++)
        {
            energys[i].value = 0;
        }

        var energy = mainHero.GetComponent<HealthSystem>().CurrentEnergy;

        //更新 能量条
        switch (UserManager.Instance.userData.heroes[firstHeroName].energyGridNum)
        {
            case 1:

                energys[0].DOValue(0.02f * energy, 0.3f, false);

                break;
            case 2:

                if (energy <= 50)
                {
                    energys[0].DOValue(0.02f * energy, 0.3f, false);
                }
                else
                {
                    energys[0].DOValue(1, 0.3f, false).OnComplete(() =>
                    {
                        energys[1].DOValue(0.02f * (energy - 50), 0.3f, false);
                    });
                }

                break;
            case 3:

                if (energy <= 50)
                {
                    energys[0].DOValue(0.02f * energy, 0.3f, false);
                }
                else if (energy <= 100)
                {
                    energys[0].DOValue(1, 0.3f, false).OnComplete(() =>
                    {
                        energys[1].DOValue(0.02f * (energy - 50), 0.3f, false);
                    });
                }
                else
                {
                    energys[0].DOValue(1, 0.3f, false).OnComplete(() =>
                    {
                        energys[1].DOValue(1, 0.3f, false).OnComplete(() =>
                        {
                            energys[2].DOValue(0.02f * (energy - 100), 0.3f, false);
                        });
                    });
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 结算界面 显示道具
    /// </summary>
    public void ShowBonus(Transform content)
    {
        //从字典显示
        for (int i = 0; i < bonus.Count; i++)
        {
            // One row per bonus entry with its icon and "x" count; SetParent keeps world scale by
            // default, so localScale is reset to one.
            var item = Instantiate(itemPrefab);
            item.GetComponent<Image>().overrideSprite = bonus.ElementAt(i).Value.itemIcon;
            item.GetComponentInChildren<Text>().text = "x" + bonus.ElementAt(i).Value.itemNum;
            item.transform.SetParent(content);
            item.transform.localScale = Vector3.one;
        }
    }

    public void DoTweenSlider(Slider slider, float targetValue, float maxValue, Text sliderCount)
    {
        // Tweens over 0.5 s and shows value as a truncated percentage of slider.maxValue: 37 of
        // 120 shows "30%".
        slider.DOValue(targetValue, 0.5f, false).OnUpdate(() =>
        {
            sliderCount.text = (int)((slider.value / slider.maxValue) * 100f) + "%";
        });
    }

    /// <summary>
    /// 伤害提示
    /// </summary>
    public void ShowHpTip(Transform target, string value, bool isCrit)
    {
        GameObject tipCanvas = Instantiate(hpTip);
        var labelHp = tipCanvas.GetComponentInChildren<Text>();
        // The tip sits 4.8 units above the target; crits are red and doubled in size; the label
        // rises 2 units and fades over 1 s after 0.3 s, then the whole tip object is destroyed.
        tipCanvas.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 4.8f, target.transform.position.z);
        labelHp.text = "-" + value;
        labelHp.color = isCrit ? Color.red : labelHp.color;
        labelHp.transform.localScale = isCrit ? Vector3.one * 2f : Vector3.one;
        labelHp.transform.DOMoveY(labelHp.transform.position.y + 2f, 1f).SetDelay(0.3f);
        labelHp.DOFade(0f, 1f).SetDelay(0.3f).OnComplete(() => Destroy(tipCanvas));
    }

    #endregion


}
