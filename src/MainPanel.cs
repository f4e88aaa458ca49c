/*
 * Main menu panel that shows currency and stamina, lets the player pick up to three heroes and a
 * level, and keeps features behind unlocks. Awake sets the static instance and caches the
 * CanvasGroup. Start wires every button and begins a once-per-second UpdatePlayerData refresh.
 * OnEnter, OnPause, OnResume and OnExit are the panel stack callbacks that show, block or refresh
 * the panel. Hero picks are kept in roleChoicedBtns, whose order sets the number drawn on each
 * button. The chosen chapter, level and hero name go into the shared GameManager, and starting a
 * game spends one stamina point.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 游戏主面板
/// </summary>
public class MainPanel : BasePanel
{
    [HideInInspector]
    public string PlaneName;
    [Header("左上角英雄信息")]
    public Image roleHeadIcon;  //玩家头像
    public Image roleName;
    public Text roleLevel;
    [Header("玩家金币和钻石数量")]
    public Text userCoinCount;      //玩家金币数量
    public Text userDiamondsCount; //玩家钻石数量
    public Text userPowerValue;     //玩家体力数量
    public Text userGetCoinByAdsTime;       
    public Text userGetDiamondsByAdsTime; 
    [Header("测试按钮")]
    public Button textBtn;
    [Header("免费钻石按钮")]
    public Button freeDiamondsBtn; 
    [Header("免费金币按钮")]
    public Button freeCoinBtn;
    [Header("加金币按钮")]
    public Button addCoinBtn; 
    [Header("加体力按钮")]
    public Button addPowerBtn;
    [Header("选人按钮")]
    public Button choiseHeroBtn;
    [Header("关闭选人按钮")]
    public Button closeHeroBtn;
    [Header("选关按钮")]
    public Button choiseLevelBtn;
    /// <summary>
    /// Each model is matched to a hero by its GameObject name, and UpdateHeroInfo keeps only the
    /// matching one active.
    /// </summary>
    public GameObject[] herosShape;    //一个人模
    /// <summary>
    /// Each button's name is used as the key into userData.heroes in ChoiceRole, so it must match a
    /// hero entry.
    /// </summary>
    public Button[] roleBtns;           //英雄选择界面按钮列表
    public List<Button> chapterBtns;    //章节选择按钮列表
    [HideInInspector]
    public List<Button> roleChoicedBtns = new List<Button>();    //已选中的英雄按钮
    private CanvasGroup canvasGroup;
    public Button fireDragonBtn;   //火龙按钮
    public Button heroPanelBtn;    //英雄面板按钮
    public Button mainSettingBtn;
    public Button rechargeBtn;
    public Button addDiamondsBtn;  //加钻石按钮
    public Button updateArmorBtn;  //装备升级按钮
    public Button taskBtn;
    public Button DailyReward;
    public Transform choiceLevelPanel;
    public Transform choiceHeroPanel;
    [Header("游戏开始按钮")]
    public Button gameStartBtn;
    public Transform map;
    public HeroPanel heroPanel;  //英雄养成面板
    /// <summary>
    /// Static handle to the MainPanel that most recently ran Awake.
    /// </summary>
    public static MainPanel instance;
    private void Awake()
    {
        instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
    }
    /// <summary>
    /// If the dragon is locked, a tip offers an ad, and each finished video counts one view through
    /// VideoForUnluckDragon. After that the tip title shows the views still needed, or at three
    /// views the tip closes and the dragon panel opens. Example: after the second view the count is
    /// 2, so the title reads 3 - 2 = 1 /3.
    /// </summary>
    private void fireDragonClick()
    {
        BtnClickVoice();

        //检测是否解锁，没有解锁则弹出解锁界面
        if (!UserManager.Instance.userData.hasFieryDragon)
        {
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("看广告免费领取强力宠物小火龙,助你提升战力,快速通关,轻松杀敌,守护地球！(解锁还需观看广告 " + (3 - UserManager.Instance.userData.getDragonByAdsTime) + " /3次)",
                    () =>
                    {
                        CytarenSdk.PlayVideo(delegate
                        {
                            VideoForUnluckDragon();

                            // This is checked after the increment, so the title shows the
                            // remaining count; at exactly 3 the branch below takes over.
                            if (UserManager.Instance.userData.getDragonByAdsTime < 3)
                            {

                                Helper.MonoSingleton<TipManager>.Instance.ChangeTitle("看广告免费领取强力宠物小火龙,助你提升战力,快速通关,轻松杀敌,守护地球！(解锁还需观看广告 " + (3 - UserManager.Instance.userData.getDragonByAdsTime) + " /3次)");
                            }
                            if (UserManager.Instance.userData.getDragonByAdsTime == 3)
                            {
                                Helper.MonoSingleton<TipManager>.Instance.CloseTipPanel();
                                OnPushPanel("FieryDragonPanel");
                            }
                        });

                    }
                    , TextAnchor.MiddleCenter, "提示"
                    );
        }
        else
        {
            OnPushPanel("FieryDragonPanel");
        }

    }
    void Start()
    {

        //首次进入游戏
        if (PlayerPrefs.GetInt("IsFirst", 0) == 0)
        {
            //初始化火龙按钮状态和机甲按钮状态
            UserManager.Instance.userData.hasFieryDragon = false;
            PlayerPrefs.SetInt("IsFirst", 1);
        }
        // Starts at once and repeats every second, so currency and stamina changes made elsewhere
        // reach the labels without explicit calls.
        InvokeRepeating("UpdatePlayerData", 0, 1);
        //淡入
        UIFader.Instance.DoFadeIn(1, 0);
        // The guide runs only when Guide1 already exists with a value other than 1; a missing key
        // skips it.
        if (PlayerPrefs.HasKey("Guide1") && PlayerPrefs.GetInt("Guide1") != 1)
        {
            GuideManager.Instance.StartGuide("Guide1", null);
            PlayerPrefs.SetInt("Guide1", 1);
        }
        //添加监听
        InitChoiceRoleBtn();///用来监听英雄选中按钮

        //火龙
        fireDragonBtn.onClick.AddListener(() =>
        {
            fireDragonClick();
        });
        //选人面板
        choiseHeroBtn.onClick.AddListener(() =>
        {
            BtnClickVoice();
            ToggleHerosPanel(true);
        });
        //任务
        taskBtn.onClick.AddListener(() =>
        {
            BtnClickVoice();

            OnPushPanel("MissionPanel");

        });

        //每日礼物
        DailyReward.onClick.AddListener(() =>
        {
            BtnClickVoice();

            OnPushPanel("SevenDaysRewardPanel");
            // This runs after the push, so the reward panel's static instance must already be set
            // by then.
            SevenDaysRewardPanel.instance.Init7DaysPanel();

        }
            );
        //关闭选人面板
        closeHeroBtn.onClick.AddListener(() =>
        {
            BtnClickVoice();
            ToggleHerosPanel(false);
        });
        //选关界面

        choiseLevelBtn.onClick.AddListener(() =>
        {
            BtnClickVoice();
            choiceLevelPanel.gameObject.SetActive(true);

        });
        //英雄属性界面
        heroPanelBtn.onClick.AddListener(() =>
        {
            BtnClickVoice();
            OnPushPanel("UpdateRolePanel");
        });

        //设置
        mainSettingBtn.onClick.AddListener(() =>
        {
            BtnClickVoice();
            OnPushPanel("MainSettingPanel");


            // Opening settings also shows a full-screen ad, and the call used depends on which ad
            // SDK type is active.
            if (CytarenSdk.Instance.CurrentSdkType == CytarenSDK.AdSdkType.ERSANSAN)
            {
                CytarenSdk.PlayFullVideoTime();
            }
            else
            {
                CytarenSdk.Instance.ShowInterstitial();
            }
        });
        //装备升级界面
        updateArmorBtn.onClick.AddListener(() =>
        {
            BtnClickVoice();
            if (!UserManager.Instance.userData.hasArmor)
            {
                Helper.MonoSingleton<TipManager>.Instance.ShowTip("装备升级功能在完成0-3关卡后解锁！", null, TextAnchor.MiddleCenter, "提示");
            }
            else
            {
                OnPushPanel("UpdateArmorPanel");
            }

        });
        // The button shrinks to 0.9 and returns to 1 over 0.1 s each. The click sound and
        // GameStart run only when the second tween completes, about 0.2 s after the click.
        gameStartBtn.onClick.AddListener(() =>
        {
            gameStartBtn.transform.DOScale(0.9f, 0.1f).OnComplete(() =>
              {
                  gameStartBtn.transform.DOScale(1f, 0.1f).OnComplete(() =>
                  {
                      BtnClickVoice();

                      GameStart();
                  });
              });
        });

        textBtn.onClick.AddListener(
            () =>
            {
                BtnClickVoice();

                // Chapter 9, level 6 is the pair GameStart exempts from the unlock check; this
                // button calls StartGame directly in any case.
                Helper.MonoSingleton<GameManager>.Instance.choicedChapterIndex = 9;
                Helper.MonoSingleton<GameManager>.Instance.choicedLevelIndex = 6;
                StartGame();
            }
            );
        // The level picker and the start button both begin hidden, and choiseLevelBtn reveals the
        // picker.
        choiceLevelPanel.gameObject.SetActive(false);
        gameStartBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// 解锁宠物小火龙
    /// </summary>
    public void VideoForUnluckDragon()
    {

        // Each call counts one watched ad. The first call that brings the count to 3 or more
        // unlocks the dragon.
        UserManager.Instance.userData.getDragonByAdsTime++;
        if (UserManager.Instance.userData.getDragonByAdsTime >= 3)
        {
            //解锁小火龙
            UnluckDragon();
        }

    }



    public void BtnClickVoice()
    {
        GlobalAudioPlayer.PlaySFX("ButtonStart", true, null);
    }

    /// <summary>
    /// 游戏开始进入关卡加载场景
    /// </summary>
    private void GameStart()
    {
        //没选关的时候
        if (Helper.MonoSingleton<GameManager>.Instance.choicedChapterIndex != 9 || Helper.MonoSingleton<GameManager>.Instance.choicedLevelIndex != 6)
        {
            // The level index is 1-based here. Example: chapter 2, level 3 reads
            // chapters[2].levels[2]. Any pair other than chapter 9, level 6 must be unlocked to
            // pass.
            if (!UserManager.Instance.userData.chapters[Helper.MonoSingleton<GameManager>.Instance.choicedChapterIndex].levels[Helper.MonoSingleton<GameManager>.Instance.choicedLevelIndex - 1].isUnlucked)
            {
                Helper.MonoSingleton<TipManager>.Instance.ShowTip("该关卡未解锁！", null, TextAnchor.MiddleCenter, "提示");
                return;
            }
        }
        StartGame();
    }
    /// <summary>
    /// 开始游戏
    /// </summary>
    private void StartGame()
    {

        // Checks run in order: at least one hero, then stamina above zero. Only after both pass is
        // one stamina spent and the Loading scene requested.
        if (roleChoicedBtns.Count == 0)
        {
            ToggleHerosPanel(true);
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("请选择至少一个英雄出战！", null, TextAnchor.MiddleCenter, "提示");
            return;
        }
        if (UserManager.Instance.userData.userPower <= 0)
        {
            // With no stamina, confirming the tip asks AdsManager for stamina through an ad, and
            // the game does not start.
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("您的体力不足！",
                () =>
                {
                    Helper.MonoSingleton<AdsManager>.Instance.GetPowerByAds();
                }, TextAnchor.MiddleCenter, "提示"
                );
            return;
        }
        UserManager.Instance.userData.userPower--;
        // The cleanup below still runs in this same call: it hides the pickers and the heroes
        // panel and pops this panel off the stack.
        SceneManager.LoadScene("Loading");
        //隐藏选关和选人面板
        choiceLevelPanel.gameObject.SetActive(false);
        gameStartBtn.gameObject.SetActive(false);
        ToggleHerosPanel(false);
        UIManager.Instance.PopPanel();
    }

    /// <summary>
    /// 切换选人面板开启或关闭
    /// </summary>
    /// <param name="isOn"></param>
    public void ToggleHerosPanel(bool isOn)
    {
        // Opening activates the panel at once. Closing waits for the 0.2 s scale tween on its
        // first child and deactivates the panel only in the completion callback.
        if (isOn)
        {
            choiceHeroPanel.gameObject.SetActive(isOn);
            choiceHeroPanel.GetChild(0).transform.localScale = new Vector3(1, 1, 1);
            choiceHeroPanel.GetChild(0).transform.DOScaleX(1, 0.2f);
        }
        else
        {
            choiceHeroPanel.GetChild(0).transform.localScale = new Vector3(1, 1, 1);
            choiceHeroPanel.GetChild(0).transform.DOScaleX(1, 0.2f).OnComplete(() =>
            {
                choiceHeroPanel.gameObject.SetActive(isOn);
            });
        }
    }


    void ChoiceChapter(Button btn)
    {
        // Stores the button's position in chapterBtns as the chosen chapter. A button not in the
        // list maps to 0 through ReturnIndexOfList.
        int index = ReturnIndexOfList(btn, chapterBtns);
        ShowChoicedFream(index);
        map.gameObject.SetActive(false);
        choiceLevelPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// 展示已经选择的章节index
    /// </summary>
    /// <param name="index"></param>
    public void ShowChoicedFream(int index)
    {
        Helper.MonoSingleton<GameManager>.Instance.choicedChapterIndex = index;
    }

    /// <summary>
    /// 英雄选择界面初始化
    /// </summary>
    private void InitChoiceRoleBtn()
    {
        foreach (Button _btn in roleBtns)
        {
            // Each hero button passes itself to ChoiceRole when clicked.
            ButtonAddListener(_btn, ChoiceRole);
        }
    }
    /// <summary>
    /// 为按钮添加监听方法
    /// </summary>
    /// <param name="btn"></param>
    /// <param name="Fun"></param>
    void ButtonAddListener(Button btn, System.Action<Button> Fun)
    {
        // The lambda captures btn, so each listener reports the button it was added to.
        btn.onClick.AddListener(() =>
        {
            Fun(btn);
        });
    }
    /// <summary>
    /// 选中英雄方法
    /// </summary>
    /// <param name="button"></param>
    public void ChoiceRole(Button button)
    {
        // A locked hero opens a purchase tip and returns without selecting. An unlocked hero
        // updates the top-left info and the shared hero name, then toggles its place in the
        // selection.
        GlobalAudioPlayer.PlaySFX("ButtonStart", true, null);

        if (!UserManager.Instance.userData.heroes[button.name].isUnlucked)           //没有解锁的话
        {
            Debug.Log(UserManager.Instance.userData.heroes[button.name].unluckExpend + "--------------");
            Helper.MonoSingleton<TipManager>.Instance.ShowTip("该英雄未解锁，是否花费<color=yellow> " + UserManager.Instance.userData.heroes[button.name].unluckExpend + " </color>晶石解锁该英雄？",
                () =>
                {
                    // If there are too few diamonds, the player is sent to earn diamonds through
                    // an ad instead. Otherwise the cost is deducted, the hero is unlocked, and the
                    // lock icons and currency labels are refreshed.
                    if (UserManager.Instance.userData.userDiamondsCount < UserManager.Instance.userData.heroes[button.name].unluckExpend)       //判断是否足够
                    {
                        Helper.MonoSingleton<AdsManager>.Instance.GetFreeDiamondsByAds();
                    }
                    else
                    {
                        UserManager.Instance.userData.userDiamondsCount -= UserManager.Instance.userData.heroes[button.name].unluckExpend;  //金钱减少
                        UserManager.Instance.userData.heroes[button.name].isUnlucked = true;       //英雄解锁
                        Helper.MonoSingleton<AdsManager>.Instance.YouMengTally("unluckHeroTimes");
                        UpdateHerosLuck();
                        UpdatePlayerData();
                        Helper.MonoSingleton<TipManager>.Instance.ShowTip("", null, TextAnchor.MiddleCenter, "提示");
                    }
                }, TextAnchor.MiddleCenter, "提示"
                );
            return;
        }
        //更新选择英雄信息
        UpdateHeroInfo(button.name);
        // This is set before the membership check, so choicedHeroName follows the last clicked
        // hero even when that click deselects it.
        Helper.MonoSingleton<GameManager>.Instance.choicedHeroName = UserManager.Instance.userData.heroes[button.name].name;       //赋值给游戏关卡 开始游戏用
                                                                                                                                  //选择逻辑：
        if (roleChoicedBtns.Contains(button))    //选中包含当前按钮
        {
            roleChoicedBtns.Remove(button);    //将其移除
                                               //按钮列表中的按钮状态显示
            for (int i = 0; i < roleChoicedBtns.Count; i++)
            {
                ToggleChildActive(roleChoicedBtns[i].transform, true, (ReturnIndexOfList(roleChoicedBtns[i], roleChoicedBtns) + 1).ToString());
            }
            //自己也关闭
            ToggleChildActive(button.transform, false);
        }
        else                                      //没有包含当前按钮
        {
            // A fourth pick replaces the third. Example: with A, B and C chosen, clicking D drops
            // C and shows D as 3.
            if (roleChoicedBtns.Count == 3)    //人物角色选中包含3个的时候，将第三个个取消
            {
                ToggleChildActive(roleChoicedBtns[2].transform, false);
                roleChoicedBtns.Remove(roleChoicedBtns[2]);      //从列表中移除
            }
            roleChoicedBtns.Add(button);           //添加到角色按钮列表中
            ToggleChildActive(button.transform, true, (ReturnIndexOfList(button, roleChoicedBtns) + 1).ToString());   //显示成功点击状态
        }


    }

    /// <summary>
    /// 清空已经换上的
    /// </summary>
    public void ClearAllHeroBtns()
    {
        // Each highlight is switched off before the list is cleared, so no button keeps its glow,
        // animation or number.
        foreach (var item in roleChoicedBtns)
        {
            ToggleChildActive(item.transform, false);
        }
        roleChoicedBtns.Clear();
    }

    /// <summary>
    /// 更新选中英雄信息
    /// </summary>
    /// <param name="name"></param>
    private void UpdateHeroInfo(string name)
    {
        //回归面板左上角
        roleLevel.text = UserManager.Instance.userData.heroes[name].heroLevel.ToString();
        // heroesSprite is looked up with the same hero name used for userData.heroes.
        roleHeadIcon.overrideSprite = UserManager.Instance.heroesSprite[name].heroIconInMenu;
        roleName.overrideSprite = UserManager.Instance.heroesSprite[name].heroNameInMenu;
        //将本人模激活
        for (int i = 0; i < herosShape.Length; i++)
        {
            // Only the model whose name equals the hero name stays active; every other model is
            // hidden.
            herosShape[i].SetActive(herosShape[i].name == name);
        }

    }
    /// <summary>
    /// 更新英雄解锁状态
    /// </summary>
    public void UpdateHerosLuck()
    {
        // Matches heroes to buttons by the hero's name field and sets each matching button's suo
        // child: hidden when unlocked, shown when locked. Buttons with no matching hero keep their
        // current state.
        for (int i = 0; i < UserManager.Instance.userData.heroes.Count; i++)
        {
            if (UserManager.Instance.userData.heroes.ElementAt(i).Value.isUnlucked)    //获取所有的英雄是否解锁
            {
                for (int j = 0; j < roleBtns.Length; j++)
                {
                    if (roleBtns[j].name == UserManager.Instance.userData.heroes.ElementAt(i).Value.name)    //遍历中的英雄名如果与player中的英雄名相同
                    {
                        roleBtns[j].transform.Find("suo").gameObject.SetActive(false);  //锁状态关闭
                    }
                }
            }
            else                                                                        //遍历发现未解锁
            {
                for (int j = 0; j < roleBtns.Length; j++)
                {
                    if (roleBtns[j].name == UserManager.Instance.userData.heroes.ElementAt(i).Value.name)    //遍历中的英雄名如果与player中的英雄名相同
                    {
                        roleBtns[j].transform.Find("suo").gameObject.SetActive(true);  //锁状态打开
                    }
                }
            }
        }
    }

    /// <summary>
    /// 遍历list集合返回该按钮的索引号
    /// </summary>
    /// <param name="button"></param>
    /// <param name="buttons"></param>
    /// <returns></returns>
    int ReturnIndexOfList(Button button, List<Button> buttons)
    {
        // Searches the list by reference. A button that is not found returns 0, the same result as
        // the first item.
        for (int i = 0; i < buttons.Count; i++)
        {
            if (button == buttons[i])     //找到结果
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// 自身打钩图片激活或关闭方法
    /// 与大图片的激活与失活
    /// </summary>
    /// <param name="trans"></param>
    void ToggleChildActive(Transform trans, bool isOn, string text = null)
    {
        // Needs the children guangzhu, heroAni with a SkeletonGraphic, and choice_id with a Text.
        // Turning off freezes the animation with timeScale 0 and clears the number, because text
        // defaults to null.
        trans.Find("guangzhu").gameObject.SetActive(isOn);
        //动画的速度
        trans.Find("heroAni").GetComponent<SkeletonGraphic>().timeScale = (isOn) ? 1 : 0;
        trans.Find("choice_id").GetComponent<Text>().text = text;
    }

    public override void ProcessAllBtnEvents()
    {
        base.ProcessAllBtnEvents();
    }
    #region MyRegion
    IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);
        {
            if (PlaneName != null && PlaneName != string.Empty)
            {
                Debug.Log("222222+++++++");
            }
        }
    }
    #endregion
    public override void OnEnter()
    {
        if (canvasGroup == null)
            canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        //播放背景音乐
        for (int i = 0; i < UserManager.Instance.userData.chapters.Length; i++)
        {
            if (!UserManager.Instance.userData.chapters[i].isCompleted)
            {
                GlobalAudioPlayer.PlayMusic("Chapter" + i + "BGM");
                break;
            }
        }
        //初始化玩家数据
        UpdatePlayerData();
        //初始化英雄选择情况
        for (int i = 0; i < UserManager.Instance.userData.heroes.Count; i++)
        {
            //选择英雄 当英雄解锁的时候 将游戏开始的英雄名赋值
            if (UserManager.Instance.userData.heroes.ElementAt(i).Value.isUnlucked)
            {
                Helper.MonoSingleton<GameManager>.Instance.choicedHeroName = UserManager.Instance.userData.heroes.ElementAt(i).Value.name;
            }
        }

        UpdateHeroInfo(Helper.MonoSingleton<GameManager>.Instance.choicedHeroName);           //进入后更新英雄信息
        UpdateHerosLuck();                                                 //更新英雄解锁状态
        UpdateMessageIcon(true);                                                 //显示小红点棒子
    }

    public void UpdatePlayerData()
    {
        userCoinCount.text = UserManager.Instance.userData.userCoinCount.ToString();
        userDiamondsCount.text = UserManager.Instance.userData.userDiamondsCount.ToString();
        userPowerValue.text = UserManager.Instance.userData.userPower.ToString();
    }

    /// <summary>
    /// 暂停方法
    /// </summary>
    public override void OnPause()
    {
        // The panel stays visible but stops taking clicks while another panel is on top.
        canvasGroup.blocksRaycasts = false;  //关闭射线交互

        UpdateMessageIcon(false);
    }
    /// <summary>
    /// 关闭方法
    /// </summary>
    public override void OnExit()
    {
        canvasGroup.alpha = 0;               //隐藏界面UI
        canvasGroup.blocksRaycasts = false;  //关闭射线交互

        UpdateMessageIcon(false);
    }

    /// <summary>
    /// Coming back from another panel refreshes currency, hero info, hero locks and both feature
    /// locks, then broadcasts Show1_5JmDialogue.
    /// </summary>
    public override void OnResume()
    {
        canvasGroup.alpha = 1;               //显示界面UI
        canvasGroup.blocksRaycasts = true;  //开启射线交互
        userCoinCount.text = UserManager.Instance.userData.userCoinCount.ToString();
        userDiamondsCount.text = UserManager.Instance.userData.userDiamondsCount.ToString();
        UpdateHeroInfo(Helper.MonoSingleton<GameManager>.Instance.choicedHeroName);           //进入后更新英雄信息
        UpdateHerosLuck();                                                 //更新英雄解锁状态
        fireDragonBtn.transform.Find("lock").gameObject.SetActive(!UserManager.Instance.userData.hasFieryDragon);
        updateArmorBtn.transform.Find("lock").gameObject.SetActive(!UserManager.Instance.userData.hasArmor);
        EventCenter.Broadcast(EventsType.Show1_5JmDialogue);
        System.Random random = new System.Random();
        // Next(0, 100) returns 0 to 99, so num < 10 shows a full-screen ad on about one resume in
        // ten.
        int num = random.Next(0, 100);
        if (num < 10)
        {
            if (CytarenSdk.Instance.CurrentSdkType == CytarenSDK.AdSdkType.ERSANSAN)
            {
                CytarenSdk.PlayFullVideoTime();
            }
            else
            {
                CytarenSdk.Instance.ShowInterstitial();
            }
        }
    }

    /// <summary>
    /// 更新小红点
    /// </summary>
    /// <param name="isOn"></param>
    public void UpdateMessageIcon(bool isOn)
    {
        // A missing warning child is skipped because the Find result is tested before use.
        if (taskBtn.transform.Find("warning"))
        {
            taskBtn.transform.Find("warning").gameObject.SetActive(isOn);
        }
    }

    /// <summary>
    /// 解锁装备升级
    /// </summary>
    public void UnluckUpdateArmor()
    {
        // The flag is set at once. The lock image fades to transparent over 1 s and is then
        // deactivated.
        UserManager.Instance.userData.hasArmor = true;
        updateArmorBtn.transform.Find("lock").GetComponent<Image>().DOFade(0, 1).OnComplete(()=> {
            updateArmorBtn.transform.Find("lock").gameObject.SetActive(false);
        } );
    }
    /// <summary>
    /// 解锁辅助小火龙
    /// </summary>
    public void UnluckDragon()
    {
        UserManager.Instance.userData.hasFieryDragon = true;
        fireDragonBtn.transform.Find("lock").GetComponent<Image>().DOFade(0, 1).OnComplete(() => {
            fireDragonBtn.transform.Find("lock").gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// The string must exactly match a UIPanelType member name, or Enum.Parse throws
    /// ArgumentException. The click sound plays before the push.
    /// </summary>
    public void OnPushPanel(string panelTypeString)
    {
        GlobalAudioPlayer.PlaySFX("ButtonStart", true, null);

        UIPanelType _panelType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);  //字符串转换成UIpanelType
        UIManager.Instance.PushPanel(_panelType);
    }
    public BasePanel GetCurPanel(string panelTypeString)
    {
        UIPanelType _panelType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);  //字符串转换成UIpanelType
        return UIManager.Instance.GetPanel(_panelType);
    }


    public void DOShakePosition()
    {
        // Shakes the panel for 1.5 s with strength 10, 10 vibrations and randomness 90, without
        // snapping to whole units.
        transform.DOShakePosition(1.5f, 10, 10, 90, false);
    }

}   
