/*
 * Runs the in-level HUD: hero swap buttons, the main hero's HP, MP and energy bars, the two side
 * heroes' bars, buff icons, combo count, guides, tip animations and screen fades. Start records
 * each hero button's starting position and scale and wires clicks to ChangeHero. ResetHerosSlider
 * restores that layout, makes the first button the main one and reloads portraits from
 * GameManager's hero collection. ChangeHero tweens the chosen button into the main slot and swaps
 * the active hero object; for voluntary swaps it also starts a cooldown coroutine that holds
 * allowChange false. The level-complete event, subscribed only while enabled, pops the panel and
 * clears buttons and buffs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Helper;
using ApplicationManagment;
using DG.Tweening;
using Spine.Unity;

public class GamingPanel : BasePanel
{
    [Header("设置按钮")]
    public Button settingBtn;
    [Header("测试按钮")]
    public Button testBtn;

    [Header("英雄按钮")]
    public List<Button> heroBtns = new List<Button>();
    public Transform[] heroIcons;
    public Material grayMaterial;
    public Slider firstHeroHp;
    public Text firstHeroHpCount;
    public Slider firstHeroMp;
    public Text firstHeroMpCount;
    /// <summary>
    /// Three 50-point energy bars, filled in order by UpdateEnergy.
    /// </summary>
    public Slider[] energys;
    public Slider secondHeroHp;
    public Slider secondHeroMp;
    public Slider thirdHeroHp;
    public Slider thirdHeroMp;

    [Header("连击数字")]
    public Text comboText;
    [Header("指示箭头")]
    public GameObject arowTip;
    [Header("关卡结束倒计时")]
    public Text levelCountDown;
    [Header("Boss的血条")]
    public Slider bossHpSlider;
    [Header("Boss的当前血量")]
    public Text bossHpText;
    [Header("Boss的信息")]
    public Text bossInfo;

    [Header("各种buff")]
    public Transform shieldBuff;
    public Transform defenceBuff;
    public Transform attackBuff;
    public Transform critBuff;
    public Transform limitlessEnergyBuff;
    /// <summary>
    /// heroCDTexts and heroCDPics hold one entry per hero slot in heroBtns order; CountDown updates
    /// all of them together.
    /// </summary>
    public Text[] heroCDTexts = new Text[3];
    public Image[] heroCDPics = new Image[3];

    [Header("控制按钮")]
    public GameObject[] controlBtns;

    [Header("屏幕提示动画")]
    public SkeletonGraphic tipAni;

    [Header("黑屏")]
    public Image blackScreen;

    [Header("低血量提示")]
    public Image lowBloodTip;

    /// <summary>
    /// Cleared by ChangeHeroCd and set again only when CountDown finishes; voluntary swaps are
    /// refused while it is false.
    /// </summary>
    private bool allowChange = true;// 控制是否可切换
    private CanvasGroup canvasGroup;

    private static GamingPanel _instance;
    /// <summary>
    /// Button currently in the main slot. It is null until ResetHerosSlider or a swap sets it, and
    /// ChangeHero reads its transform, so ResetHerosSlider must run before the first swap.
    /// </summary>
    private Button mainBtn;

    /// <summary>
    /// Start-time positions and scales, one per heroBtns index, used by ResetHerosSlider to undo
    /// swap tweens.
    /// </summary>
    private List<Vector3> btnsPos = new List<Vector3>();
    private List<Vector3> btnsScale = new List<Vector3>();

    /// <summary> 重置英雄按钮 </summary>
    private void ResetHeroBtns()
    {
        // Re-enables every button, including those disabled when their hero died, and empties the
        // cooldown fills.
        for (int i = 0; i < heroBtns.Count; i++)
        {
            heroBtns[i].enabled = true;
        }

        for (int i = 0; i < heroCDPics.Length; i++)
        {
            heroCDPics[i].fillAmount = 0;
        }
    }

    /// <summary>
    /// 关闭各种buff
    /// </summary>
    private void ResetBuffs()
    {
        shieldBuff.gameObject.SetActive(false);
        defenceBuff.gameObject.SetActive(false);
        attackBuff.gameObject.SetActive(false);
        critBuff.gameObject.SetActive(false);
        limitlessEnergyBuff.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the panel registered in Awake, or searches the scene on first use if none is
    /// registered yet.
    /// </summary>
    public static GamingPanel instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GamingPanel>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // The first panel to wake keeps the static reference; later ones do not replace it.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        for (int i = 0; i < heroBtns.Count; i++)
        {
            btnsPos.Add(heroBtns[i].transform.position);
            btnsScale.Add(heroBtns[i].transform.localScale);

            // Copy of i so each listener keeps its own index rather than the shared loop variable.
            int index = i;
            heroBtns[i].onClick.AddListener(() =>
            {
                ChangeHero(index);
            });
        }

        settingBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.PushPanel(UIPanelType.GameSettingPanel);
        });
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled panel ignores level completion and the
        // static event drops its reference.
        GameManager.onLevelComplete += OnClosePanel;
    }
    private void OnDisable()
    {
        GameManager.onLevelComplete -= OnClosePanel;
    }

    public override void OnEnter()
    {
        // The panel is shown through the CanvasGroup instead of being deactivated, so the object
        // stays active and its Update key handling and event subscription keep running. The group
        // is fetched lazily here, so OnExit relies on OnEnter having run at least once.
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
    }

    public override void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary> 退出本面板 </summary>
    void OnClosePanel()
    {
        // Pops this panel and clears the hero buttons and buff icons for the next level.
        UIManager.Instance.PopPanel();

        ResetHeroBtns();
        ResetBuffs();
    }

    #region 英雄交换切换

    /// <summary> 切换角色btn </summary>
    /// <param name="btnIndex">按钮index</param>
    /// <param name="mainHeroDie">是否是主角死亡后的切换</param>
    public void ChangeHero(int btnIndex, bool mainHeroDie = false)
    {
        // 防止多次点击同一按钮；已阵亡（按钮禁用）或未上阵的英雄不可切换
        if (heroBtns[btnIndex] == mainBtn || !heroBtns[btnIndex].enabled || btnIndex >= GameManager.Instance.heros.Count)
            return;

        // Voluntary swaps are refused during the swap cooldown or while the current hero is
        // hitting, attacking, dead or changing state. A swap forced by the main hero's death skips
        // both checks and starts no cooldown.
        if (!mainHeroDie)// 非主角死亡
        {
            if (!allowChange)
                return;

            var heroCtrl = GameManager.Instance.mainHero.GetComponent<HeroControl>();
            if (heroCtrl.isHitting || heroCtrl.isAttacking || heroCtrl.isDie || heroCtrl.isChangeState)// 无法切换角色的状态
                return;

            // 非主角死亡，进入英雄CD
            ChangeHeroCd();
        }

        // DOMove and DOScale take their end values when called, so both buttons read their
        // pre-swap positions and scales and trade places over 0.2 s.
        var heroButton = heroBtns[btnIndex].transform;
        heroButton.DOMove(mainBtn.transform.position, 0.2f);// 主角位置移动
        heroButton.DOScale(mainBtn.transform.localScale, 0.2f);

        mainBtn.transform.DOMove(heroButton.transform.position, 0.2f);// 副角位置移动
        mainBtn.transform.DOScale(heroButton.transform.localScale, 0.2f);

        // The outgoing main hero's name takes the side slot the incoming hero left, and that
        // slot's bars are refreshed with no energy bars passed.
        if(heroBtns[btnIndex].name == GameManager.Instance.secondHeroName)
        {
            GameManager.Instance.secondHeroName = mainBtn.name;
            GameManager.Instance.UpdateHeroSlider(secondHeroHp, secondHeroMp, null);
        }
        else if(heroBtns[btnIndex].name == GameManager.Instance.thirdHeroName)
        {
            GameManager.Instance.thirdHeroName = mainBtn.name;
            GameManager.Instance.UpdateHeroSlider(thirdHeroHp, thirdHeroMp, null);
        }

        // On death the outgoing button is disabled, its children hidden and its image grayed. The
        // enabled check at the top of ChangeHero then rejects it until ResetHeroBtns or
        // ResetHerosSlider re-enables it.
        if (mainHeroDie)// 副本主角死亡，置为灰色，不可切换
        {
            mainBtn.enabled = false;
            for (int i = 0; i < mainBtn.transform.childCount; i++)
            {
                mainBtn.transform.GetChild(i).gameObject.SetActive(false);
            }
            mainBtn.GetComponent<Image>().material = grayMaterial;

            // 关卡中，存活角色数减1
            GameManager.Instance.aliveHeroCount--;
        }

        // mainBtn changes only after the side-slot names above are rewritten, since they read the
        // outgoing button's name.
        GameManager.Instance.firstHeroName = heroBtns[btnIndex].name;
        mainBtn = heroBtns[btnIndex];

        // The old hero is hidden and the new one, taken from the hero collection at the same index
        // as its button, is placed where the old one stood. Button order must therefore match the
        // collection's enumeration order.
        GameManager.Instance.mainHero.SetActive(false);
        Vector3 currentPos = GameManager.Instance.mainHero.transform.position;

        GameManager.Instance.mainHero = GameManager.Instance.heros.ElementAt(btnIndex).Value.gameObject;
        GameManager.Instance.mainHero.SetActive(true);

        // 重置技能CD，使用技能释放缓冲
        var heroCombat = GameManager.Instance.mainHero.GetComponent<HeroCombat>();
        heroCombat.ResetPowerCD();

        GameManager.Instance.mainHero.transform.position = currentPos;
        GameManager.Instance.ShowSpawnEffect();

        // Main bars are refreshed last, once mainHero points at the new hero.
        GameManager.Instance.UpdateHeroSlider(firstHeroHp, firstHeroMp, energys);
    }

    /// <summary> 初始化英雄头像与cd icons </summary>
    void InitHerosSlider()
    {
        // For each hero, in the collection's enumeration order, the portrait sprite is looked up
        // by the hero's key and applied to both its cooldown picture and its button. heroBtns,
        // heroCDPics and heroIcons need at least as many entries as there are heroes.
        for (int i = 0; i < GameManager.Instance.heros.Count; i++)
        {
            var btnImg = heroBtns[i].GetComponent<Image>();

            var heroSprite = UserManager.Instance.heroesSprite;
            var key = GameManager.Instance.heros.ElementAt(i).Key;
            var spr = heroSprite[key].hero_icon;
            // UI头像替换
            heroCDPics[i].overrideSprite = spr;
            btnImg.overrideSprite = spr;

            // 英雄状态图片名
            heroIcons[i].GetChild(0).name = GameManager.Instance.heros.ElementAt(i).Key;
        }

        // Icons beyond the hero count are hidden; with two heroes, for example, heroIcons[2] is
        // turned off.
        for (int i = 0; i < heroIcons.Length; i++)
        {
            heroIcons[i].gameObject.SetActive(i < GameManager.Instance.heros.Count);
        }
    }

    public void ResetHerosSlider()
    {
        // Restores each button to its Start-time position and scale, undoing swap tweens; the loop
        // stops at the shorter of the two lists.
        for (int i = 0; i < btnsPos.Count && i < heroBtns.Count; i++)
        {
            heroBtns[i].transform.position = btnsPos[i];
            heroBtns[i].transform.localScale = btnsScale[i];
        }

        // Re-enables and un-grays the buttons of heroes in the level, reversing the death path of
        // ChangeHero.
        for (int i = 0; i < GameManager.Instance.heros.Count; i++)
        {
            heroBtns[i].enabled = true;
            heroBtns[i].GetComponent<Image>().material = null;

            heroCDPics[i].gameObject.SetActive(true);
            heroCDTexts[i].gameObject.SetActive(true);
        }

        // The first button becomes main again and the side bars show full before portraits are
        // reloaded.
        mainBtn = heroBtns[0];
        secondHeroHp.value = secondHeroHp.maxValue;
        secondHeroMp.value = secondHeroMp.maxValue;
        thirdHeroHp.value = thirdHeroHp.maxValue;
        thirdHeroMp.value = thirdHeroMp.maxValue;

        // 重置头像
        InitHerosSlider();
    }

    /// <summary> 切换后的CD </summary>
    void ChangeHeroCd()
    {
        // Blocks voluntary swaps until CountDown ends; the cooldown shows on every slot at once.
        allowChange = false;
        StartCoroutine(CountDown());
    }
    IEnumerator CountDown()
    {
        // Each step waits for, and subtracts, five frames' worth of time measured from the current
        // deltaTime. With changeCD 3 and deltaTime 0.02, steps are 0.1 s; after 15 steps temp is
        // 1.5, the texts read 2 and each fill is 1.5/3 = 0.5. Once temp reaches zero the texts
        // clear. A changeCD of zero or less skips the loop and re-allows swaps at once.
        float changeCD = GameManager.Instance.changeCD;
        float temp = changeCD;

        while (temp > 0)
        {
            yield return new WaitForSeconds(Time.deltaTime * 5f);
            temp -= Time.deltaTime * 5f;

            for (int i = 0; i < heroCDTexts.Length; i++)
            {
                heroCDTexts[i].text = temp > 0 ? Mathf.CeilToInt(temp).ToString() : string.Empty;
            }

            for (int i = 0; i < heroCDPics.Length; i++)
            {
                heroCDPics[i].fillAmount = 1f / changeCD * temp;
            }
        }

        allowChange = true;
    }

    #endregion

    #region 主角血量蓝量能量条

    /// <summary> 更新HP </summary>
    public void UpdateHp(float percentage, GameObject GO)
    {
        // Only objects tagged mainHero update the main bars. percentage is a 0-1 fraction, so
        // 0.254 shows as 26%.
        if (GO.CompareTag("mainHero"))
        {
            firstHeroHp.value = percentage;
            firstHeroHpCount.text = Mathf.Ceil((percentage * 100)) + "%";

            // The low-health tip shows below 30% and is forced off once health reaches zero.
            ToggleLowBloodTip(percentage < 0.3f);

            if(percentage <= 0)
            {
                ToggleLowBloodTip(false);
            }
        }
    }
    /// <summary> 更新蓝量 </summary>
    public void UpdateMp(float current, float max, GameObject GO)
    {
        if (GO.CompareTag("mainHero"))
        {
            // The value is current over max, so 30 of 120 gives 0.25, shown as 25%.
            firstHeroMp.value = 1f / max * current;
            firstHeroMpCount.text = Mathf.Ceil((firstHeroMp.value * 100)) + "%";
        }
    }
    /// <summary> 更新能量 </summary>
    public void UpdateEnergy(float current, float max, GameObject GO)
    {
        if (GO.CompareTag("mainHero"))
        {
            // Energy shows as one bar per 50 points of max, each bar gaining 0.02 per point
            // (1/50). The truncated bar count picks the case: max 150 gives 3, and current 120
            // fills bars 1 and 2 and sets bar 3 to 0.4. A max below 50, or 200 and above, leaves
            // the bars unchanged.
            switch ((int)(max / 50))
            {
                case 1:
                    energys[0].value = 0.02f * current;
                    break;

                case 2:
                    if (current <= 50)
                    {
                        energys[0].value = 0.02f * current;
                        energys[1].value = 0;
                    }
                    else
                    {
                        energys[0].value = 1f;
                        energys[1].value = 0.02f * (current - 50);
                    }
                    break;

                case 3:
                    if (current <= 50)
                    {
                        energys[0].value = 0.02f * current;
                        energys[1].value = 0;
                        energys[2].value = 0;
                    }
                    else if (current <= 100f)
                    {
                        energys[0].value = 1f;
                        energys[1].value = 0.02f * (current - 50);
                        energys[2].value = 0f;
                    }
                    else
                    {
                        energys[0].value = 1f;
                        energys[1].value = 1f;
                        energys[2].value = 0.02f * (current - 100);
                    }
                    break;

                default:
                    break;
            }
        }
    }
    #endregion

    #region 各种各样的展示
    /// <summary> 显示指引 </summary>
    public void ShowGuide(int index)
    {
        // Guides are found by path under Guides, named Guide plus the index; Find returns null for
        // a missing one, so the index must exist.
        transform.Find("Guides/Guide" + index).gameObject.SetActive(true);
    }
    /// <summary> 隐藏指引 </summary>
    public void HideGuide(int index)
    {
        transform.Find("Guides/Guide" + index).gameObject.SetActive(false);
    }
    /// <summary> 开关全部按键 </summary>
    public void ToggleAllBtns(bool isShow)
    {
        for (int i = 0; i < controlBtns.Length; i++)
        {
            controlBtns[i].SetActive(isShow);
        }
    }
    /// <summary> 开关某些按键 </summary>
    public void ToggleBtns(List<string> btnsName, bool isShow)
    {
        // Named buttons get isShow and every other control button gets the opposite, so one call
        // sets the whole group.
        for (int i = 0; i < controlBtns.Length; i++)
        {
            if (btnsName.Contains(controlBtns[i].name))
            {
                controlBtns[i].gameObject.SetActive(isShow);
            }
            else
            {
                controlBtns[i].gameObject.SetActive(!isShow);
            }
        }
    }
    /// <summary> 显示连击数字 </summary>
    public void ShowCombo()
    {
        comboText.transform.parent.gameObject.SetActive(true);

        // Scale is reset to 1 before tweening to 0.5, so each combo hit replays the shrink.
        comboText.transform.parent.localScale = new Vector3(1, 1, 1);
        comboText.transform.parent.DOScale(0.5f, 0.3f);

        comboText.text = GameManager.Instance.comboCount.ToString();
    }
    /// <summary> 隐藏连击数字 </summary>
    public void HideCombo()
    {
        // Unity's null checks skip hiding when the text or its parent has been destroyed.
        if (comboText && comboText.transform.parent)
        {
            comboText.transform.parent.gameObject.SetActive(false);
        }
    }
    /// <summary> 显示箭头 </summary>
    public void ShowArow(bool autoClose = true)
    {
        arowTip.gameObject.SetActive(true);

        // With autoClose, any pending hide is cancelled before a new one is scheduled, so repeated
        // calls restart the 5 s timer. Without it, the arrow stays until HideArow is called.
        if (autoClose)
        {
            // 自动隐藏箭头
            CancelInvoke("HideArow");
            Invoke("HideArow", 5f);
        }
    }
    /// <summary> 隐藏箭头 </summary>
    public void HideArow()
    {
        arowTip.gameObject.SetActive(false);
    }
    /// <summary> 显示高危提示 </summary>
    public void ShowStrongEnemyTip()
    {
        ShowTipAni("qiangdilaixi");
    }
    /// <summary> 显示任务完成tip </summary>
    public void ShowGameComplete()
    {
        ShowTipAni("renwuwancheng");
    }
    /// <summary> 显示动画tip </summary>
    private void ShowTipAni(string aniName)
    {
        tipAni.gameObject.SetActive(true);
        // Plays the named animation once on track 0 and hides the object 2.4 s later through a
        // delayed callback coroutine.
        tipAni.AnimationState.SetAnimation(0, aniName, false);

        StartCoroutine(DelayToInvoke.DelayToInvokeDo(
            () =>
            {
                tipAni.gameObject.SetActive(false);
            }, 2.4f));
    }
    /// <summary> 显示低血量tip </summary>
    void ToggleLowBloodTip(bool isOn)
    {
        lowBloodTip.gameObject.SetActive(isOn);
    }
    /// <summary> 显示黑屏 </summary>
    public void ShowBlackScreen()
    {
        blackScreen.gameObject.SetActive(true);

        // Alpha is zeroed first so the flash always starts transparent; it fades in over 0.1 s,
        // out over 1 s, then deactivates.
        Color c = blackScreen.color;
        c.a = 0;
        blackScreen.color = c;

        blackScreen.DOFade(1, 0.1f).OnComplete(() =>
        {
            blackScreen.DOFade(0, 1f).OnComplete(() =>
            {
                blackScreen.gameObject.SetActive(false);
            });
        });
    }
    #endregion

    public void Update()
    {
        // Keyboard shortcuts: Y opens settings, and 1 to 3 request a swap to that button, subject
        // to ChangeHero's checks.
        if (Input.GetKeyDown(KeyCode.Y))
        {
            UIManager.Instance.PushPanel(UIPanelType.GameSettingPanel);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            btnsPos.Add(heroBtns[0].transform.position);
            btnsScale.Add(heroBtns[0].transform.localScale);

            ChangeHero(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            btnsPos.Add(heroBtns[1].transform.position);
            btnsScale.Add(heroBtns[1].transform.localScale);

            ChangeHero(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            btnsPos.Add(heroBtns[2].transform.position);
            btnsScale.Add(heroBtns[2].transform.localScale);

            ChangeHero(2);
        }
    }

    private static UnityAction jq;
}
