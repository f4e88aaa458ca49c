/*
 * Runs the victory sequence and pays out the level rewards. OnEnter rebuilds the bonus list and
 * slides page one in from the right. It then starts the star animations, and after a delay it
 * swaps page one out for page two, which ends by filling in each hero's level and experience bar.
 * Claiming adds every entry of GameManager.bonus to the saved user counters, once for the normal
 * button or twice through GetDoubleBonus, then closes the panel and pushes the main menu. OnExit
 * hides the panel, turns off the stars and broadcasts two events.
 */
using DG.Tweening;
using Helper;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameWinPanel : BasePanel
{
    public Image firstHeroIcon;
    public Image secondHeroIcon;
    public Image thirdHeroIcon;
    public Text firstHeroName;
    public Text secondHeroName;
    public Text thirdHeroName;
    public Text firstHeroLevel;
    public Text secondHeroLevel;
    public Text thirdHeroLevel;
    public Slider firstHeroExp;
    public Slider secondHeroExp;
    public Slider thirdHeroExp;
    public Text firstHeroExpCount;
    public Text secondHeroExpCount;
    public Text thirdHeroExpCount;

    /// <summary>
    /// Indexed by star number, so it needs at least as many entries as the highest star count a
    /// level can record.
    /// </summary>
    public GameObject[] getStars;

    public Transform bonus;
    public Button getRewardBtn;
    public Button getBuffBonusBtn;

    //面板从右到左切换，1为结束动画panel，2为获得奖励panel
    public Transform winPanel1;

    public Transform winPanel2;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// Points to the most recently started instance and stays null until Start has run.
    /// </summary>
    public static GameWinPanel Instance;

    private void Start()
    {
        Instance = this;

        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        getRewardBtn.onClick.AddListener(GetReward);
        getBuffBonusBtn.onClick.AddListener(GetBuffBonus);
    }

    /// <summary>
    /// Logs the normal claim, pays rewards at single rate, then closes the panel before pushing the
    /// main menu.
    /// </summary>
    private void GetReward()
    {
        MonoSingleton<AdsManager>.Instance.YouMengTally("normalGetBonusTimes");
        CalculateReward();
        OnClosePanel();
        ReturnToMenu();
    }

    /// <summary>
    /// mul scales every item: 5 red spar with mul 2 adds 10 to redBlockCount. Each key in
    /// GameManager.bonus is paid once, and any type without its own case goes to userCoinCount.
    /// </summary>
    private void CalculateReward(int mul = 1)
    {
        foreach (var bonus in MonoSingleton<GameManager>.Instance.bonus.Keys)
        {
            switch (bonus)
            {
                case DropGoodsType.RedSpar:
                    UserManager.Instance.userData.redBlockCount += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.BlueSpar:
                    UserManager.Instance.userData.blueBlockCount += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.YellowSpar:
                    UserManager.Instance.userData.yellowBlockCount += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.PurpleSpar:
                    UserManager.Instance.userData.purpleBlockCount += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.GreenSpar:
                    UserManager.Instance.userData.greenBlockCount += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.ExpCard_green:
                    UserManager.Instance.userData.greenExpCardNum += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.ExpCard_blue:
                    UserManager.Instance.userData.blueExpCardNum += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.ExpCard_red:
                    UserManager.Instance.userData.redExpCardNum += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.ExpCard_purple:
                    UserManager.Instance.userData.purpleExpCardNum += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                case DropGoodsType.ExpCard_orange:
                    UserManager.Instance.userData.orangeExpCardNum += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;

                default:
                    UserManager.Instance.userData.userCoinCount += MonoSingleton<GameManager>.Instance.bonus[bonus].itemNum * mul;
                    break;
            }
        }
    }

    private void GetBuffBonus()
    {
        // Does not pay out itself; the PlayVideo callback hands the key forDoubleBonus to
        // AdsManager.doAdsCallback.
        CytarenSdk.PlayVideo(() =>
        {
            MonoSingleton<AdsManager>.Instance.doAdsCallback("forDoubleBonus");
        });
    }

    /// <summary>
    /// 广告回调
    /// </summary>
    public void GetDoubleBonus()
    {
        // Same flow as GetReward with every amount doubled and without the tally call.
        CalculateReward(2);
        OnClosePanel();
        ReturnToMenu();
    }

    private void ReturnToMenu()
    {
        UIManager.Instance.PushPanel(UIPanelType.MainMenu);
        MainPanel.instance.UpdateMessageIcon(true);
        MonoSingleton<TipManager>.Instance.ShowAdsTip();
    }

    public override void OnEnter()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;

        // Old items are cleared before ShowBonus fills the list again; Destroy is deferred to
        // frame end, so the loop visits every child.
        for (int i = 0; i < bonus.childCount; i++)
        {
            Destroy(bonus.GetChild(i).gameObject);
        }
        MonoSingleton<GameManager>.Instance.ShowBonus(bonus);
        winPanel1.gameObject.SetActive(true);
        winPanel2.gameObject.SetActive(false);

        // This panel moves world positions through position and DOMoveX, and these tweens run on
        // scaled time because they do not call SetUpdate(true).
        winPanel1.transform.position = new Vector3(2000, winPanel1.transform.position.y, winPanel1.transform.position.z);
        //第一个面板动画播完后，这个面板向左移动，第二个面板从左移到中间，便于显示2中面板显示状态
        winPanel1.transform.DOMoveX(0, 1).OnComplete(() =>
        {
            //面板1动画移动完毕后开始获得星星
            Invoke("UpdateGetStarCount", 0.5f);
            // Timeline from the end of the slide-in at t=1 s: stars begin at t=1.5 s, both pages
            // move after a 2.5 s delay, and page two is centred with hero info filled at about
            // t=4.5 s.
            winPanel1.transform.DOMoveX(-1500, 1.0f).SetDelay(2.5f);
            winPanel2.gameObject.SetActive(true);
            // Page two is placed at x=-2000 and moves to 0 while page one leaves to -1500.
            winPanel2.transform.position = new Vector3(-2000, winPanel2.transform.position.y, winPanel2.transform.position.z);
            winPanel2.transform.DOMoveX(0, 1.0f).SetDelay(2.5f).OnComplete(() =>
            {
                UpdateHerosInfo();
            });
        });
    }

    private void UpdateGetStarCount()
    {
        // Uses getStarCount of the chosen level, with choicedLevelIndex taken 1-based. It must not
        // exceed getStars.Length, or getStars[i] throws.
        var progress = UserManager.Instance
            .userData.chapters[MonoSingleton<GameManager>.Instance.choicedChapterIndex]
            .levels[MonoSingleton<GameManager>.Instance.choicedLevelIndex - 1].getStarCount;
        for (int i = 0; i < progress; i++)
        {
            // Stars open 0.5 s apart: with 3 stars they open at 0, 0.5 and 1.0 s.
            StartCoroutine(DelayOpenStar(getStars[i], i * 0.5f));
        }
    }

    private IEnumerator DelayOpenStar(GameObject star, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        star.SetActive(true);
        // Plays the Spine animation named animation once on track 0, since loop is false.
        star.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
    }

    private void UpdateHerosInfo()
    {
        // The checks stop at the first empty slot: when the second name is empty the third is
        // never checked and only the first hero is shown.
        if (MonoSingleton<GameManager>.Instance.secondHeroName == string.Empty)//1号位有人参战，2、三号位无人参战
        {
            UpdateInfos(MonoSingleton<GameManager>.Instance.firstHeroName, firstHeroIcon, firstHeroLevel, firstHeroName, firstHeroExp, firstHeroExpCount);
            secondHeroIcon.gameObject.SetActive(false);
            thirdHeroIcon.gameObject.SetActive(false);
        }
        else if (MonoSingleton<GameManager>.Instance.thirdHeroName == string.Empty)//1.2号位有人参战， 3号位无人参战
        {
            UpdateInfos(MonoSingleton<GameManager>.Instance.firstHeroName, firstHeroIcon, firstHeroLevel, firstHeroName, firstHeroExp, firstHeroExpCount);
            UpdateInfos(MonoSingleton<GameManager>.Instance.secondHeroName, secondHeroIcon, secondHeroLevel, secondHeroName, secondHeroExp, secondHeroExpCount);
            thirdHeroIcon.gameObject.SetActive(false);
        }
        else//三个位置都有人参战
        {
            UpdateInfos(MonoSingleton<GameManager>.Instance.firstHeroName, firstHeroIcon, firstHeroLevel, firstHeroName, firstHeroExp, firstHeroExpCount);
            UpdateInfos(MonoSingleton<GameManager>.Instance.secondHeroName, secondHeroIcon, secondHeroLevel, secondHeroName, secondHeroExp, secondHeroExpCount);
            UpdateInfos(MonoSingleton<GameManager>.Instance.thirdHeroName, thirdHeroIcon, thirdHeroLevel, thirdHeroName, thirdHeroExp, thirdHeroExpCount);
        }
    }

    private void UpdateInfos(string heroName, Image icon, Text heroLevel, Text heroNameText, Slider heroExp, Text heroExpCount)
    {
        icon.gameObject.SetActive(true);
        // heroName is the key into both heroesSprite and userData.heroes, and the displayed name
        // comes from the saved hero record.
        icon.overrideSprite = UserManager.Instance.heroesSprite[heroName].hero_icon;
        heroLevel.text = "Lv:" + UserManager.Instance.userData.heroes[heroName].heroLevel;
        heroNameText.text = UserManager.Instance.userData.heroes[heroName].heroName;
        heroExp.maxValue = UserManager.Instance.userData.heroes[heroName].upgradeNeedExp;
        heroExp.value = 0;//为不影响播放效果，将每次加载进来的值先设置为0
        // Tweens from 0 to currentExp in 1 s. OnUpdate rewrites the label on each step with the
        // value cut to an int, e.g. Exp:37/120 partway through.
        heroExp.DOValue(UserManager.Instance.userData.heroes[heroName].currentExp, 1.0f).OnUpdate(() =>
        {
            heroExpCount.text = "Exp:" + (int)heroExp.value + "/" + heroExp.maxValue;
        });
    }

    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        // Every star is switched off so the next win starts with none shown.
        for (int i = 0; i < getStars.Length; i++)
        {
            getStars[i].SetActive(false);
        }
        // Fires these two events each time the panel exits, whichever button closed it.
        EventCenter.Broadcast(EventsType.PlayMovie2);
        EventCenter.Broadcast(EventsType.UnluckHeros);
    }

    public void OnClosePanel()
    {
        // Besides popping, calls GameManager.ShowAwakeDialogue and broadcasts three events. In
        // both claim paths this runs before ReturnToMenu pushes the menu.
        UIManager.Instance.PopPanel();
        MonoSingleton<GameManager>.Instance.ShowAwakeDialogue();
        EventCenter.Broadcast(EventsType.ShowDialogue);
        EventCenter.Broadcast(EventsType.ShowChapter2Title);
        EventCenter.Broadcast(EventsType.ShowCha2EndDialogue);
    }

    public void Update()
    {
        // blocksRaycasts is set by OnEnter and cleared by OnExit, so the joystick button claims
        // the normal reward only while the panel is shown.
        if (Input.GetKeyDown(KeyCode.JoystickButton0) && canvasGroup.blocksRaycasts)
        {
            GetReward();
        }
    }
}
