/*
 * Shows the selected hero's portrait, stats and experience bar together with the player's
 * experience-card and diamond counts, and lets the player unlock the hero, spend cards or diamonds
 * on experience, and cycle through heroes. All game data lives in UserManager.Instance.userData,
 * keyed by GameManager.Instance.choicedHeroName. Each action changes that data, then calls
 * UpdateHeroInfo and UpdateUserInfo to redraw. UpdateHeroInfo(true, …) starts the SliderTween
 * coroutine, which animates the bar across any level-ups since lastLevel; UpdateHeroInfo(false, …)
 * redraws everything at once. Start wires the buttons once, OnEnter slides the two frames in and
 * draws the hero, and OnExit hides the panel and stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;
using Helper;
using UnityEngine.Rendering;
using Spine.Unity;
using Spine;
public class UpdateRolePanel : BasePanel
{
    public Image heroImage;
    public Image heroName;
    public Text heroLevel;
    public Image[] heroSkill_icons;
    [Header("升级前后血量")]
    public Text currentHp;
    public Text uppedHp;
    [Header("升级前后防御力")]
    public Text currentDefence;
    public Text uppedDefence;
    [Header("升级前后能量格")]
    public Text currentEnergyGrid;
    public Text uppedEnergyGrid;
    [Header("升级前后攻击力")]
    public Text currentAttack;
    public Text uppedAttack;
    [Header("升级前后暴击")]
    public Text currentCrit;
    public Text uppedCrit;
    [Header("暴击伤害倍数")]
    public Text currentCritMul;
    [Header("变身能量累积")]
    public Text currentEnergyAc;
    [Header("变身能量消耗")]
    public Text currentEnergyExpend;
    [Header("当前经验值")]
    public Slider currentExp;
    public Text currentExpCount;
    public Text currentExpNum;
    [Header("使用创世晶石升级的使用数量")]
    public Text diamondsNum;

    [Header("玩家拥有各个经验卡数量")]
    public Text greenExpCardNum;
    public Text blueExpCardNum;
    public Text redExpCardNum;
    public Text purpleExpCardNum;
    public Text orangeExpCardNum;
    public Button leftBtn;
    public Button rightBtn;
    public Button returnBtn;
    public Button addDiamondsBtn;
    public Button reduceDiamondsBtn;
    public Button useDiamondsBtn;
    public Button updateOneLevelBtn;
    public Button updateTenLevelBtn;
    public Button[] CardBtns;

    /// <summary>
    /// Fetched on demand in both Start and OnEnter. OnExit uses it without a null check, so it
    /// relies on one of those having run first.
    /// </summary>
    private CanvasGroup canvasGroup;
    public Text useDiamondsCount;
    /// <summary>
    /// Both frames are found in Awake. They rest at local X -519 (left) and 312 (right), and are
    /// parked off-screen at -1500 and 1500 for slide animations.
    /// </summary>
    private RectTransform leftFream;
    private RectTransform rightFream;
    /// <summary>
    /// Pending number of diamonds to spend, set with the add and reduce buttons. Reduce stops at
    /// zero, but add has no upper bound; UseDiamonds checks it against the balance.
    /// </summary>
    private int usedDiamondsValue;
    public SkeletonGraphic upgradeAni;
    /// <summary>
    /// Handle to the running SliderTween. It is stopped before a new one starts, on hero switch and
    /// on exit, and nulled by the coroutine when it finishes.
    /// </summary>
    private Coroutine updateSliderCor;
    /// <summary>
    /// Hero level seen at the previous UpdateHeroInfo call. The difference from the current level
    /// is the number of level-ups SliderTween animates.
    /// </summary>
    private int lastLevel = 1;


    public Transform heroAttriPanel;
    public Transform unluckHeroPanel;
    public Button unluckBtn;
    public Text needCoinText;
    private void Awake()
    {
        leftFream = transform.Find("BG/RoleImage").GetComponent<RectTransform>();
        rightFream = transform.Find("BG/RoleAttriFream").GetComponent<RectTransform>();
    }

    private void Start()
    {
        // Subscribed once, so finishing "chuxian" plays "xiaoshi" and finishing that hides the
        // object again; SliderTween only has to activate the object and start the first animation.
        upgradeAni.AnimationState.Complete += UpgradeComplete;
        upgradeAni.gameObject.SetActive(false);
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        // The panel is popped only after the right frame's 0.3 s slide-out completes, so both
        // frames leave the screen first.
        returnBtn.onClick.AddListener(() =>
        {
            leftFream.DOLocalMoveX(-1500, 0.3f);
            rightFream.DOLocalMoveX(1500, 0.3f).OnComplete(() => { OnClosePanel(); });
        });


        for (int i = 0; i < CardBtns.Length; i++)
        {
            // Copies the loop variable so each lambda keeps its own index; capturing i directly
            // would give every button CardBtns.Length after the loop ends.
            int index = i;
            CardBtns[i].onClick.AddListener(() =>
            {
                print(CardBtns[index].name + index);
                UseCard(index);
            });
        }
        // Left passes +1 and right passes -1; SwitchHero wraps both ends of the hero list.
        leftBtn.onClick.AddListener(() =>
        {
            SwitchHero(1);
        });

        rightBtn.onClick.AddListener(() =>
        {
            SwitchHero(-1);
        });

        unluckBtn.onClick.AddListener(UnluckHero);
        updateOneLevelBtn.onClick.AddListener(UpgradeOneLevel);
        updateTenLevelBtn.onClick.AddListener(UpgradeTenLevel);
        addDiamondsBtn.onClick.AddListener(() =>
        {
            usedDiamondsValue++;
            UpdateUserInfo();
        });
        reduceDiamondsBtn.onClick.AddListener(() =>
        {
            if (usedDiamondsValue <= 0)
            {
                return;
            }
            else
            {
                usedDiamondsValue--;
                UpdateUserInfo();
            }
        });
        useDiamondsBtn.onClick.AddListener(() =>
        {
            UseDiamonds(usedDiamondsValue);
        });
    }

    private void UpgradeComplete(TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == "chuxian")
        {
            upgradeAni.AnimationState.SetAnimation(0, "xiaoshi", false);
        }

        if (trackEntry.animation.name == "xiaoshi")
        {
            upgradeAni.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Compares the diamond balance with the hero's unluckExpend. On a shortfall it shows a tip
    /// whose callback requests free diamonds through an ad, and changes nothing. Otherwise it
    /// deducts the cost and marks the hero unlocked.
    /// </summary>
    private void UnluckHero()
    {


        if (UserManager.Instance.userData.userDiamondsCount < UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].unluckExpend)
        {
            TipManager.Instance.ShowTip("您的创世晶石不足！", () =>
            {
                AdsManager.Instance.GetFreeDiamondsByAds();
            });
            return;
        }

        UserManager.Instance.userData.userDiamondsCount -= UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].unluckExpend;
        UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].isUnlucked = true;
        AdsManager.Instance.YouMengTally("unluckHeroTimes");
        UpdateNeedDiamonds();
        // The right frame slides out for 0.2 s, and the redraw runs in the completion callback
        // before it slides back to 312. The attribute panel therefore swaps in while the frame is
        // off-screen.
        rightFream.DOLocalMoveX(1500, 0.2f).OnComplete(() =>
        {

            rightFream.DOLocalMoveX(312, 0.2f);
            UpdateHeroInfo(false, true);
            UpdateUserInfo();
            ToggleByHeroUnlucked();
        });


    }

    /// <summary>
    /// Adds diamondsAddExp × useNum straight to the hero's currentExp. For example, diamondsAddExp
    /// 10 and useNum 3 cost 3 diamonds and add 30 exp. With useNum 0 the balance check passes and
    /// nothing is spent.
    /// </summary>
    private void UseDiamonds(int useNum)
    {
        if (UserManager.Instance.userData.userDiamondsCount < useNum)
        {
            TipManager.Instance.ShowTip("您的创世晶石不足！", () =>
            {
                AdsManager.Instance.GetFreeDiamondsByAds();
            });
            return;
        }
        UserManager.Instance.userData.userDiamondsCount -= useNum;
        UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].currentExp += UserManager.Instance.userData.diamondsAddExp * useNum;
        // addExp is false for zero diamonds, so SliderTween does not run its
        // fill-toward-currentExp phase.
        UpdateHeroInfo(true, useNum > 0 ? true : false);
        UpdateUserInfo();
    }
    private void ToggleByHeroUnlucked()
    {

        if (UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].isUnlucked)
        {
            heroAttriPanel.gameObject.SetActive(true);
            unluckHeroPanel.gameObject.SetActive(false);
        }
        else
        {
            heroAttriPanel.gameObject.SetActive(false);
            unluckHeroPanel.gameObject.SetActive(true);
            UpdateNeedDiamonds();
        }
    }

    private void UpdateNeedDiamonds()
    {
        // The required cost turns red when the balance is below it, green otherwise.
        string color = UserManager.Instance.userData.userDiamondsCount < UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].unluckExpend ? "red" : "green";
        needCoinText.text = "需要<color=" + color + "> " + UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].unluckExpend + " </color> / <color=yellow> " + UserManager.Instance.userData.userDiamondsCount + " </color>创世晶石";
    }
    private void SwitchHero(int delta)
    {
        // Stops a running slider animation so it cannot keep filling the bar after the next hero
        // is drawn.
        if (updateSliderCor != null)
        {
            StopCoroutine(updateSliderCor);
            updateSliderCor = null;
        }

        // Scans the dictionary in enumeration order with ElementAt to find the current hero's
        // position. If no name matches, curIndex stays 0.
        int curIndex = 0;
        for (int i = 0; i < UserManager.Instance.userData.heroes.Count; i++)
        {
            if (GameManager.Instance.choicedHeroName == UserManager.Instance.userData.heroes.ElementAt(i).Value.name)
            {
                curIndex = i;
            }
        }
        // The frames slide out and back in 0.2 s each way, but the hero data below is swapped
        // immediately, not in the callbacks.
        leftFream.DOLocalMoveX(-1500, 0.2f).OnComplete(() =>
        {
            leftFream.DOLocalMoveX(-519, 0.2f);
        });
        rightFream.DOLocalMoveX(1500, 0.2f).OnComplete(() =>
        {
            rightFream.DOLocalMoveX(312, 0.2f);
        });
        // Adding Count keeps the left side non-negative because C# % keeps the sign of the
        // dividend. With 4 heroes, index 0 and delta -1 gives (0-1+4)%4 = 3, and index 3 and delta
        // +1 gives 0.
        GameManager.Instance.choicedHeroName = UserManager.Instance.userData.heroes.ElementAt((curIndex + delta + UserManager.Instance.userData.heroes.Count) % UserManager.Instance.userData.heroes.Count).Value.name;
        UpdateHeroInfo(false, true);
        UpdateUserInfo();
        ToggleByHeroUnlucked();

    }
    /// <summary>
    /// Calls UpgradeOneLevel ten times. Each call reports its own tally and checks the card count,
    /// so once cards run out every remaining call shows the shortage tip.
    /// </summary>
    private void UpgradeTenLevel()
    {
        AdsManager.Instance.YouMengTally("clickUpgradeTenLevelTimes");
        if (expCardCount <= 0)
        {
            TipManager.Instance.ShowTip("您的经验卡数量不足！");
            return;
        }

        for (int i = 0; i < 10; i++)
        {
            UpgradeOneLevel();
        }
    }
    /// <summary>
    /// Records the starting level, then consumes one card per pass through UseExpCard until
    /// heroLevel passes that level or cards run out. Each pass removes a card, so the loop runs at
    /// most expCardCount times.
    /// </summary>
    private void UpgradeOneLevel()
    {
        AdsManager.Instance.YouMengTally("clickUpgradeOneLevelTimes");
        if (expCardCount <= 0)
        {
            TipManager.Instance.ShowTip("您的经验卡数量不足！");
            return;
        }

        int level = UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].heroLevel;
        while (UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].heroLevel < (level + 1))
        {
            if (expCardCount <= 0)
            {
                TipManager.Instance.ShowTip("您的经验卡数量不足！");
                break;
            }
            UseExpCard();
        }
    }

    /// <summary>
    /// 各色经验卡的总数
    /// </summary>
    private int expCardCount
    {
        get
        {
            UserData data = UserManager.Instance.userData;
            return data.greenExpCardNum + data.blueExpCardNum + data.redExpCardNum + data.purpleExpCardNum + data.orangeExpCardNum;
        }
    }

    /// <summary>
    /// Spends exactly one card per call, choosing green, then blue, red, purple and orange. Green
    /// and orange add their value straight to currentExp, while blue, red and purple go through
    /// UserManager.AddExp. Each branch then starts a slider update and redraws the counts.
    /// </summary>
    private void UseExpCard()
    {
        if (expCardCount <= 0)
        {
            TipManager.Instance.ShowTip("您的经验卡数量不足！");
            return;
        }
        if (UserManager.Instance.userData.greenExpCardNum > 0)
        {
            UserManager.Instance.userData.greenExpCardNum--;
            UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].currentExp += UserManager.Instance.userData.greedCardAddExp;
            UpdateHeroInfo(true, true);
            UpdateUserInfo();
        }
        else if (UserManager.Instance.userData.blueExpCardNum > 0)
        {
            UserManager.Instance.userData.blueExpCardNum--;
            UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.blueCardAddExp);
            UpdateHeroInfo(true, true);
            UpdateUserInfo();
        }
        else if (UserManager.Instance.userData.redExpCardNum > 0)
        {
            UserManager.Instance.userData.redExpCardNum--;
            UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.redCardAddExp);
            UpdateHeroInfo(true, true);
            UpdateUserInfo();
        }
        else if (UserManager.Instance.userData.purpleExpCardNum > 0)
        {
            UserManager.Instance.userData.purpleExpCardNum--;
            UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.purpleCardAddExp);

            UpdateHeroInfo(true, true);
            UpdateUserInfo();
        }
        else if (UserManager.Instance.userData.orangeExpCardNum > 0)
        {
            UserManager.Instance.userData.orangeExpCardNum--;
            UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].currentExp += UserManager.Instance.userData.orangeCardAddExp;

            UpdateHeroInfo(true, true);
            UpdateUserInfo();
        }
    }

    /// <summary>
    /// Places both frames off-screen and tweens them to their resting X over 0.3 s. The bar value
    /// is set before UpdateHeroInfo, which sets maxValue and then the value again.
    /// </summary>
    public override void OnEnter()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
        leftFream.localPosition = new Vector3(-1500, leftFream.localPosition.y, leftFream.localPosition.z);
        leftFream.DOLocalMoveX(-519, 0.3f);
        rightFream.localPosition = new Vector3(1500, rightFream.localPosition.y, rightFream.localPosition.z);
        rightFream.DOLocalMoveX(312, 0.3f);

        currentExp.value = (float)UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].currentExp;
        UpdateHeroInfo(false, true);
        UpdateUserInfo();
        ToggleByHeroUnlucked();
    }

    /// <summary>
    /// isUpdate chooses between animating the bar and a full immediate redraw; addExp only matters
    /// for the animation. For example, lastLevel 5 and heroLevel 7 give num 2.
    /// </summary>
    private void UpdateHeroInfo(bool isUpdate = false, bool addExp = true)
    {
        if (isUpdate)
        {
            int num = UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].heroLevel - lastLevel;
            if (updateSliderCor != null)
            {
                StopCoroutine(updateSliderCor);
                updateSliderCor = null;
            }
            // StartCoroutine runs SliderTween up to its first yield at once, so it reads the old
            // lastLevel before the next line overwrites it. Swapping these lines would make every
            // animation start from the new level.
            updateSliderCor = StartCoroutine(SliderTween(num, addExp));
        }
        lastLevel = UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].heroLevel;

        if (!isUpdate)
        {
            heroImage.overrideSprite = UserManager.Instance.heroesSprite[GameManager.Instance.choicedHeroName].heroImageInUpHero;
            heroName.overrideSprite = UserManager.Instance.heroesSprite[GameManager.Instance.choicedHeroName].heroNameInUpHero;
            for (int i = 0; i < heroSkill_icons.Length; i++)
            {
                heroSkill_icons[i].overrideSprite = UserManager.Instance.heroesSprite[GameManager.Instance.choicedHeroName].skillsIcon[i];
                // Old listeners are removed before adding one, so redrawing the same icons
                // repeatedly leaves one tip handler per button.
                heroSkill_icons[i].GetComponent<Button>().onClick.RemoveAllListeners();
                int index = i;
                heroSkill_icons[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    TipManager.Instance.ShowTip(UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].heroSkillInfos[index].SkillAllDetail, null, TextAnchor.MiddleLeft);
                });
            }
            // maxValue is set before value because a Slider clamps value into its range; the
            // reverse order could cut currentExp to the previous hero's maximum.
            currentExp.maxValue = (float)UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].upgradeNeedExp;
            currentExp.value = (float)UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].currentExp;
            UpdateHeroAttri();
        }

    }
    /// <summary>
    /// level 0 means use the hero's stored level. SliderTween passes its animated level, so the
    /// level label counts up while the stats come from the hero's current data. The upped* texts
    /// are filled from the hero's LastLevel* properties.
    /// </summary>
    private void UpdateHeroAttri(int level = 0)
    {
        string heroName = GameManager.Instance.choicedHeroName;
        if (level == 0)
        {
            level = UserManager.Instance.userData.heroes[heroName].heroLevel;
        }
        heroLevel.text = "等级：  " + level;
        currentHp.text = UserManager.Instance.userData.heroes[heroName].Hp + "";
        uppedHp.text = UserManager.Instance.userData.heroes[heroName].LastLevelHp + "";
        currentDefence.text = UserManager.Instance.userData.heroes[heroName].defence + "";
        uppedDefence.text = UserManager.Instance.userData.heroes[heroName].LastLevelDefense + "";
        currentAttack.text = UserManager.Instance.userData.heroes[heroName].attack + "";
        uppedAttack.text = UserManager.Instance.userData.heroes[heroName].LastLevelAttack + "";
        // Truncates to one decimal percent. For example, crit 0.1234 becomes (int)123.4 = 123,
        // then 12.3%.
        currentCrit.text = (int)(UserManager.Instance.userData.heroes[heroName].crit * 1000) / 10f + "%";
        uppedCrit.text = (int)(UserManager.Instance.userData.heroes[heroName].LastLevelCrit * 1000) / 10f + "%";
        currentCritMul.text = UserManager.Instance.userData.heroes[heroName].critDamageMul + "倍";
        currentEnergyGrid.text = UserManager.Instance.userData.heroes[heroName].energyGridNum.ToString();
        uppedEnergyGrid.text = UserManager.Instance.userData.heroes[heroName].LastLevelEnergyGridNum.ToString();
        currentEnergyAc.text = (float)UserManager.Instance.userData.heroes[heroName].energyAcSpeed + "/s";
        currentEnergyExpend.text = UserManager.Instance.userData.heroes[heroName].energyExpendSpeed + "/s";
        // The percentage is truncated, not rounded. For example, 37.9 of 100 shows 37%.
        currentExpCount.text = (int)(currentExp.value / currentExp.maxValue * 100) + "%";
        currentExpNum.text = "(" + (int)currentExp.value + " / " + (int)currentExp.maxValue + ")";
    }

    /// <summary>
    /// Phase one fills the bar by maxValue/50 per step, so about 50 steps per level. At the top it
    /// plays the upgrade animation, resets the bar to 0 and sets the next level's max. Phase two
    /// runs only if addExp is set and every level-up was shown, filling toward the hero's
    /// currentExp.
    /// </summary>
    private IEnumerator SliderTween(int num, bool addExp)
    {
        int level = lastLevel;
        while (num > 0)
        {
            // Waits for about one frame's duration per step.
            yield return new WaitForSeconds(Time.deltaTime);
            currentExp.value += currentExp.maxValue / 50;
            if (currentExp.value >= currentExp.maxValue)
            {
                num--;
                level++;
                upgradeAni.gameObject.SetActive(true);
                upgradeAni.AnimationState.SetAnimation(0, "chuxian", false);
                currentExp.value = 0;
                // Next level's requirement is floor(level²·(level−1)/50 + 100·level). For example,
                // level 6 gives 36·5/50 = 3.6 plus 600, so 603.
                currentExp.maxValue = (int)Mathf.Floor((Mathf.Pow(level, 2) * (level - 1) / 50f + (100 * level)));
            }
            UpdateHeroAttri(level);
        }
        // Checks before adding a step, so the bar can end up to one step past currentExp, subject
        // to the Slider's clamp at maxValue.
        while (addExp && num == 0 && currentExp.value < UserManager.Instance.userData.heroes[GameManager.Instance.choicedHeroName].currentExp)
        {
            yield return new WaitForSeconds(Time.deltaTime);
            currentExp.value += currentExp.maxValue / 50;
            UpdateHeroAttri(level);
        }
        // Clears the handle so other code can tell no animation is running.
        updateSliderCor = null;
    }

    /// <summary>
    /// Indices 0 to 4 map to green, blue, red, purple and orange, in CardBtns order, and every
    /// colour goes through UserManager.AddExp. A shortage shows a tip and returns before any
    /// redraw. Any other index skips the switch but still redraws.
    /// </summary>
    private void UseCard(int index)
    {
        switch (index)
        {
            case 0:
                if (UserManager.Instance.userData.greenExpCardNum <= 0)
                {
                    TipManager.Instance.ShowTip("绿色经验卡不足");
                    return;
                }
                UserManager.Instance.userData.greenExpCardNum--;
                UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.greedCardAddExp);
                break;
            case 1:
                if (UserManager.Instance.userData.blueExpCardNum <= 0)
                {
                    TipManager.Instance.ShowTip("蓝色经验卡不足");
                    return;
                }
                UserManager.Instance.userData.blueExpCardNum--;
                UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.blueCardAddExp);
                break;
            case 2:
                if (UserManager.Instance.userData.redExpCardNum <= 0)
                {
                    TipManager.Instance.ShowTip("红色经验卡不足");
                    return;
                }
                UserManager.Instance.userData.redExpCardNum--;
                UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.redCardAddExp);
                break;
            case 3:
                if (UserManager.Instance.userData.purpleExpCardNum <= 0)
                {
                    TipManager.Instance.ShowTip("紫色经验卡不足");
                    return;
                }
                UserManager.Instance.userData.purpleExpCardNum--;
                UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.purpleCardAddExp);
                break;
            case 4:
                if (UserManager.Instance.userData.orangeExpCardNum <= 0)
                {
                    TipManager.Instance.ShowTip("黄色经验卡不足");
                    return;
                }
                UserManager.Instance.userData.orangeExpCardNum--;
                UserManager.Instance.AddExp(GameManager.Instance.choicedHeroName, UserManager.Instance.userData.orangeCardAddExp);
                break;
            default:
                break;
        }
        UpdateHeroInfo(true, true);
        UpdateUserInfo();
    }
    /// <summary>
    /// Only rewrites texts from userData and the pending diamond count; it changes no data.
    /// </summary>
    private void UpdateUserInfo()
    {
        greenExpCardNum.text = "x" + UserManager.Instance.userData.greenExpCardNum;
        blueExpCardNum.text = "x" + UserManager.Instance.userData.blueExpCardNum;
        redExpCardNum.text = "x" + UserManager.Instance.userData.redExpCardNum;
        purpleExpCardNum.text = "x" + UserManager.Instance.userData.purpleExpCardNum;
        orangeExpCardNum.text = "x" + UserManager.Instance.userData.orangeExpCardNum;
        diamondsNum.text = "x" + UserManager.Instance.userData.userDiamondsCount;
        useDiamondsCount.text = usedDiamondsValue.ToString();
    }

    /// <summary>
    /// Hides the panel by alpha and raycast blocking instead of deactivating the GameObject. It
    /// also stops the slider coroutine, which would otherwise keep running on the hidden panel.
    /// </summary>
    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        if (updateSliderCor != null)
        {
            StopCoroutine(updateSliderCor);
            updateSliderCor = null;
        }

    }

    /// <summary>
    /// Reached from the return button after the slide-out tween completes.
    /// </summary>
    public void OnClosePanel()
    {
        UIManager.Instance.PopPanel();
    }

    public override void ProcessAllBtnEvents()
    {
        base.ProcessAllBtnEvents();
    }
    /// <summary>
    /// Waits half a second, then reads TipManager's mask background object into a local without
    /// using it further.
    /// </summary>
    IEnumerator SetPanelActiveIdx()
    {
        yield return new WaitForSeconds(0.5f);
        var _objset = TipManager.Instance.maskBg.gameObject;

    }
    public BasePanel GetCurPanel(UIPanelType panelType)
    {
        return UIManager.Instance.GetPanel(panelType);
    }

    /// <summary>
    /// Enum.Parse is case-sensitive here and throws ArgumentException if the string names no
    /// UIPanelType member.
    /// </summary>
    public BasePanel GetCurPanel(string panelTypeString)
    {
        UIPanelType panelType = (UIPanelType)System.Enum.Parse(typeof(UIPanelType), panelTypeString);
        return UIManager.Instance.GetPanel(panelType);
    }
}
